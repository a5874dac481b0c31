namespace Validation;

internal static class PositionCalculator
{
    public static SourcePosition GetPosition(string text, int offset)
    {
        // Offsets outside the text are clamped to its start or end.
        int end = System.Math.Clamp(offset, 0, text.Length);
        int line = 1, ls = 0;
        for (int index = 0; index < end; index++)
        {
            // Pure newlines and \r\n normalize as line breaks; a standalone CR is content.
            if (text[index] == '\n')
            {
                line++;
                ls = index + 1;
            }
        }
        return new SourcePosition(line, end - ls + 1);
    }
}

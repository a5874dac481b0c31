/*
 * Turns the result of a dispatched command into one of three table strings. Failed preconditions
 * or no keyword match give the default string. Otherwise the label depends on which table text the
 * trimmed message contains, ignoring case.
 */
using System;
using StringData;

namespace OneC77.Syntax;

public static class NativeOracleClassifier
{
    public static string Classify(bool commandDispatched, bool activeModuleVerified, string messageDelta)
    {
        // No dispatch, an unverified module or a blank message all return the same default as the
        // no-match case at the end.
        if (!commandDispatched || !activeModuleVerified || string.IsNullOrWhiteSpace(messageDelta))
        {
            return StringTable.DecodedText95();
        }

        var text = messageDelta.Trim();
        // This is checked before the keyword group below, so a message that contains both kinds of
        // text gets this result.
        if (text.Contains(StringTable.DecodedText96(), StringComparison.OrdinalIgnoreCase)) {
            return StringTable.DecodedText97();
        }

        if (text.Contains(StringTable.DecodedText98(), StringComparison.OrdinalIgnoreCase) ||
            text.Contains(StringTable.DecodedText99(), StringComparison.OrdinalIgnoreCase) ||
            text.Contains(StringTable.DecodedText100(), StringComparison.OrdinalIgnoreCase) ||
            text.Contains(StringTable.DecodedText101(), StringComparison.OrdinalIgnoreCase) ||
            text.Contains(StringTable.DecodedText102(), StringComparison.OrdinalIgnoreCase) ||
            text.Contains(StringTable.DecodedText103(), StringComparison.OrdinalIgnoreCase)) {
            return StringTable.DecodedText104();
        }

        return StringTable.DecodedText95();
    }
}

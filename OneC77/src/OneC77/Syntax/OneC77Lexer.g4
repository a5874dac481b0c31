// Tokens of the 1C 7.7 built-in language. The token types are numbered in rule order, and the
// code relies on these numbers: types 20, 21, 35 and 37 are keywords, ENDDO through ENDTRY are
// the block ends and DOLLAR starts four tokens in a row.
lexer grammar OneC77Lexer;

options { caseInsensitive = true; }

SEMICOLON : ';';
COLON     : ':';
DOT       : '.';
COMMA     : ',';
LPAREN    : '(';
RPAREN    : ')';
LBRACK    : '[';
RBRACK    : ']';
QUESTION  : '?';
ASSIGN    : '=';
NE        : '<>';
LE        : '<=';
GE        : '>=';
LT        : '<';
GT        : '>';
PLUS      : '+';
MINUS     : '-';
STAR      : '*';
SLASH     : '/';

AND          : 'И' | 'AND';
OR           : 'ИЛИ' | 'OR';
NOT          : 'НЕ' | 'NOT';
VAR          : 'ПЕРЕМ' | 'VAR';
VAL          : 'ЗНАЧ' | 'VAL';
EXPORT       : 'ЭКСПОРТ' | 'EXPORT';
FORWARD      : 'ДАЛЕЕ' | 'FORWARD';
PROCEDURE    : 'ПРОЦЕДУРА' | 'PROCEDURE';
FUNCTION     : 'ФУНКЦИЯ' | 'FUNCTION';
IF           : 'ЕСЛИ' | 'IF';
THEN         : 'ТОГДА' | 'THEN';
ELSIF        : 'ИНАЧЕЕСЛИ' | 'ELSIF';
ELSE         : 'ИНАЧЕ' | 'ELSE';
WHILE        : 'ПОКА' | 'WHILE';
FOR          : 'ДЛЯ' | 'FOR';
TO           : 'ПО' | 'TO';
DO           : 'ЦИКЛ' | 'DO';
TRY          : 'ПОПЫТКА' | 'TRY';
EXCEPT       : 'ИСКЛЮЧЕНИЕ' | 'EXCEPT';
RETURN       : 'ВОЗВРАТ' | 'RETURN';
CONTINUE     : 'ПРОДОЛЖИТЬ' | 'CONTINUE';
BREAK        : 'ПРЕРВАТЬ' | 'BREAK';
GOTO         : 'ПЕРЕЙТИ' | 'GOTO';
ENDDO        : 'КОНЕЦЦИКЛА' | 'ENDDO';
ENDIF        : 'КОНЕЦЕСЛИ' | 'ENDIF';
ENDPROCEDURE : 'КОНЕЦПРОЦЕДУРЫ' | 'ENDPROCEDURE';
ENDFUNCTION  : 'КОНЕЦФУНКЦИИ' | 'ENDFUNCTION';
ENDTRY       : 'КОНЕЦПОПЫТКИ' | 'ENDTRY';

// One line only: a literal continued by "|" lines is read by MultilineStringTokenSource.
STRING : '"' (~["\r\n] | '""')* '"';
DATE   : '\'' ~['\r\n]* '\'';
NUMBER : [0-9]+ ('.' [0-9]+)?;
PERCENT : '%';

// Characters the language has no use for; the parser reports them.
DOLLAR    : '$';
AT        : '@';
AMPERSAND : '&';
CARET     : '^';

LABEL      : '~' IdentifierPart+;
IDENTIFIER : [a-zа-яё_] IdentifierPart*;

// Runs to "\n" or "\r\n"; a lone "\r" stays inside the comment.
SINGLE_COMMENT : '//' (~[\r\n] | '\r' {this.InputStream.LA(1) != '\n'}?)* -> channel(HIDDEN);
WS             : [ \t\r\n]+ -> channel(HIDDEN);

fragment IdentifierPart : [a-zа-яё_0-9];

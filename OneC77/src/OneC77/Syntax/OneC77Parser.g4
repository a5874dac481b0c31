// Parser of 1C 7.7 modules: variable declarations, then procedures and functions, then the main
// statements. The rules and their order match IOneC77ParserListener and IOneC77ParserVisitor.
parser grammar OneC77Parser;

options { tokenVocab = OneC77Lexer; }

module : vars? methods statements EOF;

vars                : variableDeclaration+;
variableDeclaration : VAR variables SEMICOLON;
variables           : variable (COMMA variable)*;
variable            : IDENTIFIER (LBRACK NUMBER RBRACK)? EXPORT?;

methods   : method*;
method    : procedure | function;
procedure : PROCEDURE methodHeader (FORWARD | methodVars? statements ENDPROCEDURE);
function  : FUNCTION methodHeader (FORWARD | methodVars? statements ENDFUNCTION);

methodHeader : IDENTIFIER LPAREN parameters? RPAREN EXPORT?;
parameters   : parameter (COMMA parameter)*;
parameter    : VAL? IDENTIFIER (ASSIGN constant)?;
methodVars   : variableDeclaration+;

statements       : statement (SEMICOLON statement)*;
statement        : labeledStatement | operator | ifBlock | whileBlock | forBlock | tryBlock | ;
labeledStatement : LABEL COLON statement;

operator
    : RETURN expression?
    | assignable ASSIGN expression
    | methodCall
    | BREAK
    | CONTINUE
    | GOTO LABEL
    ;

assignable    : IDENTIFIER postfix*;
methodCall    : IDENTIFIER postfix*;
subMethodCall : DOT memberName;
postfix       : LPAREN argumentList RPAREN | LBRACK expression RBRACK | subMethodCall;
memberName    : IDENTIFIER;
argumentList  : argument (COMMA argument)*;
argument      : expression?;

tryBlock   : TRY statements EXCEPT statements ENDTRY;
ifBlock    : IF expression THEN statements (ELSIF expression THEN statements)* (ELSE statements)? ENDIF;
whileBlock : WHILE expression DO statements ENDDO;
forBlock   : FOR IDENTIFIER ASSIGN expression TO expression DO statements ENDDO;

logic                    : orExpression;
orExpression             : andExpression (OR andExpression)*;
andExpression            : comparisonExpression (AND comparisonExpression)*;
comparisonExpression     : additiveExpression (comparator additiveExpression)*;
comparator               : ASSIGN | NE | LT | GT | LE | GE;
expression               : logic;
additiveExpression       : multiplicativeExpression ((PLUS | MINUS) multiplicativeExpression)*;
multiplicativeExpression : unaryExpression ((STAR | SLASH | PERCENT) unaryExpression)*;
unaryExpression          : (MINUS | PLUS | NOT) unaryExpression | operation;
exprBin                  : QUESTION LPAREN expression COMMA expression COMMA expression RPAREN;
operation                : constant | exprBin | methodCall | LPAREN expression RPAREN;
constant                 : NUMBER | STRING | DATE;

/*
 * Checks that FormulaSyntaxConverter rewrites a formula from IPE syntax into CTC syntax when an
 * outer function gets three arguments, each being a constant, a variable, a parenthesised bracket
 * or a nested function. Each test builds an input string and the exact expected output from the
 * same interpolated pieces, passes the input to a new converter and compares the result read from
 * ExpressionCTC. NUnit combines every value from each ValueSource, so each method runs once per
 * combination of function pair and constants. Across the cases, argument separators change from
 * ';' to ',', upper-case function and operator names become lower-case or renamed calls, and the
 * operators %, ^ and >> become the calls fmod, pow and shr.
 */
using EldeLio.Configuration.HelperClasses;
using NUnit.Framework;
using Syntax = EldeLio.Configuration.HelperClasses.SyntaxConverterBase;
using static EldeLio.Configuration.HelperClasses.FormulaSyntaxConverter;

namespace EldeLio.Configuration.Tests
{
    public partial class FormulaConverterTests
    {
        // Test "Function((X);Y;Z)" (X => Bracket, Y => Variable, Z => Function)
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_BracketVariableFunction(
            [ValueSource(nameof(function03))] string[] function,
            [ValueSource(nameof(constants))] string num,
            [ValueSource(nameof(constants))] string num2)
        {
            // The % has the bracket before it as its left operand and the bracket after it as its
            // right operand, so "{num} / (A) % (B)" must come out as "{num} / fmod((A),(B))": both
            // brackets keep their own parentheses inside fmod, and the division stays outside the
            // call.
            var strIn = $"{function[0]}(({num} / (EXP({Syntax.WrapVariableIPE("var1")}) - {num2}) % (LN({num2}) - {num}));{Syntax.WrapVariableIPE("var1")};TIME({num} * {num2}))";
            // function[1] is the name expected in the output for the name function[0] put into the
            // input. The two interpolated pieces are joined with +, so the "," ending the first
            // piece is the separator between the first and second arguments.
            var strOut = $"{function[1]}(({num} / fmod((exp({Syntax.WrapVariableCTC("var1")}) - {num2}),(ln({num2}) - {num})))," +
                      $"{Syntax.WrapVariableCTC("var1")},time({num} * {num2}))";

            // A fresh converter is built from the input string alone, and nothing else is set on
            // it before ExpressionCTC is read.
            var toTest =
                new FormulaSyntaxConverter(strIn)
                    .ExpressionCTC;
            // Assert.AreEqual takes the expected value first and compares the strings exactly, so
            // a change to spacing, case or separators in the converter's output fails the test.
            Assert.AreEqual(strOut, toTest);
        }

        // Test "Function((X);Y;Z)" (X,Y => Bracket, Z => Constant)
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_BracketBracketConstant(
            [ValueSource(nameof(function03))] string[] function,
            [ValueSource(nameof(constants))] string num,
            [ValueSource(nameof(constants))] string num2)
        {
            // Brackets holding only constants and a bare constant pass through unchanged, so the
            // only differences between input and expected output are the function name and the two
            // separators.
            var strIn = $"{function[0]}(({num} - {num2});({num} * {num2});{num2})";
            var strOut = $"{function[1]}(({num} - {num2}),({num} * {num2})," +
                      $"{num2})";
            var toTest =
                new FormulaSyntaxConverter(strIn)
                    .ExpressionCTC;
            Assert.AreEqual(strOut, toTest);
        }

        // Test "Function((X);Y;Z)" (X,Y => Bracket, Z => Variable)
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_BracketBracketVariable(
            [ValueSource(nameof(function03))] string[] function,
            [ValueSource(nameof(constants))] string num,
            [ValueSource(nameof(constants))] string num2)
        {
            // The variable is converted both inside the first bracket and as the bare third
            // argument, so wrapping has to be rewritten wherever it appears, not only at argument
            // level.
            var strIn = $"{function[0]}(({num} * {Syntax.WrapVariableIPE("var1")});({num} * {num2});{Syntax.WrapVariableIPE("var1")})";
            var strOut = $"{function[1]}(({num} * {Syntax.WrapVariableCTC("var1")}),({num} * {num2})," +
                      $"{Syntax.WrapVariableCTC("var1")})";
            var toTest =
                new FormulaSyntaxConverter(strIn)
                    .ExpressionCTC;
            Assert.AreEqual(strOut, toTest);
        }

        // Test "Function((X);Y;Z)" (X,Y,Z => Bracket)
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_BracketBracketBracket(
            [ValueSource(nameof(function03))] string[] function,
            [ValueSource(nameof(constants))] string num,
            [ValueSource(nameof(constants))] string num2)
        {
            // A bracket holding nothing but a variable keeps its parentheses, so the expected text
            // is "({CTC variable})" rather than the bare variable.
            var strIn = $"{function[0]}(({Syntax.WrapVariableIPE("var1")});({num} * {num2});({num2} / {num}))";
            var strOut = $"{function[1]}(({Syntax.WrapVariableCTC("var1")}),({num} * {num2})," +
                      $"({num2} / {num}))";
            var toTest =
                new FormulaSyntaxConverter(strIn)
                    .ExpressionCTC;
            Assert.AreEqual(strOut, toTest);
        }

        // Test "Function((X);Y;Z)" (X => Bracket, Y => Bracket, Z => Function with output SCALAR)
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_BracketBracketFunction(
            [ValueSource(nameof(function03))] string[] function,
            [ValueSource(nameof(constants))] string num,
            [ValueSource(nameof(constants))] string num2)
        {
            // The ^ operator takes only the operands directly beside it: with num = 2 and num2 =
            // 3, "(2^3 - 2)" must become "(pow(2,3) - 2)". Inside MINOR the argument separator ';'
            // is also converted, giving "min(3 / 2,2)".
            var strIn = $"{function[0]}(({num}^{num2} - {num});({num} * {num2});MINOR({num2} / {num};2))";
            var strOut = $"{function[1]}((pow({num},{num2}) - {num})," +
                      $"({num} * {num2}),min({num2} / {num},2))";
            var toTest =
                new FormulaSyntaxConverter(strIn)
                    .ExpressionCTC;
            Assert.AreEqual(strOut, toTest);
        }

        // Test "Function((X);Y;Z)" (X => Bracket, Y => Function, Z => Constant)
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_BracketFunctionConstant(
            [ValueSource(nameof(function03))] string[] function,
            [ValueSource(nameof(constants))] string num,
            [ValueSource(nameof(constants))] string num2)
        {
            // MAJOR maps to max, and its inner ';' becomes ','. The bracket in the first argument
            // mixes a variable with EXP, which must come out lower-cased as exp.
            var strIn = $"{function[0]}(({Syntax.WrapVariableIPE("varX")} + EXP({num}));MAJOR({num} * {num2};4);{num2})";
            var strOut = $"{function[1]}(({Syntax.WrapVariableCTC("varX")} + exp({num}))," +
                      $"max({num} * {num2},4),{num2})";
            var toTest =
                new FormulaSyntaxConverter(strIn)
                    .ExpressionCTC;
            Assert.AreEqual(strOut, toTest);
        }

        // Test "Function((X);Y;Z)" (X => Bracket, Y => Function, Z => Variable)
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_BracketFunctionVariable(
            [ValueSource(nameof(function03))] string[] function,
            [ValueSource(nameof(constants))] string num,
            [ValueSource(nameof(constants))] string num2)
        {
            // The input is split over two interpolated strings joined with +. Nested calls inside
            // the first bracket (SIN around ATAN) must each be lower-cased while their inner
            // parentheses and operators stay as they are.
            var strIn = $"{function[0]}((SIN({num2} * (ATAN({Syntax.WrapVariableIPE("var01")}) - {num}) / {num2}) + {num});" +
                     $"MAJOR({num} * {num2};4);{Syntax.WrapVariableIPE("varX")})";
            var strOut = $"{function[1]}((sin({num2} * (atan({Syntax.WrapVariableCTC("var01")}) - {num}) / {num2}) + {num})," +
                      $"max({num} * {num2},4),{Syntax.WrapVariableCTC("varX")})";
            var toTest =
                new FormulaSyntaxConverter(strIn)
                    .ExpressionCTC;
            Assert.AreEqual(strOut, toTest);
        }
        // Test "Function((X);Y;Z)" (X => Bracket with Output SCALAR, Y => Function, Z => Bracket)
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_BracketFunctionBracket(
            [ValueSource(nameof(function03))] string[] function,
            [ValueSource(nameof(constants))] string num,
            [ValueSource(nameof(constants))] string num2)
        {
            // The >> operator wraps the call before it: "COSH(X) >> 2" becomes "shr(cosh(X),2)",
            // and that shr call is what sits inside cos. AND in the third argument becomes
            // lower-case and, and the "+ 1" and "+ 2" stay outside the converted calls.
            var strIn = $"{function[0]}((COS(COSH(SQRT(EXP({num}) * SIN(SINH({num2})) / {num}) - ({num} * {num2})) >> 2) + 1);" +
                     $"MAJOR({num} * {num2};4);(({num} AND {num2}) + 2))";
            // The second piece starts with "max(" because the first piece already ends with the
            // "," that separates the first argument from the second.
            var strOut = $"{function[1]}((cos(shr(cosh(sqrt(exp({num}) * sin(sinh({num2})) / {num}) - ({num} * {num2})),2)) + 1)," +
                      $"max({num} * {num2},4),(({num} and {num2}) + 2))";
            var toTest =
                new FormulaSyntaxConverter(strIn)
                    .ExpressionCTC;
            Assert.AreEqual(strOut, toTest);
        }

        // Test "Function((X);Y;Z)" (X => Bracket with Variable input; Y => Function, Z => Function)
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_BracketFunctionFunction(
            [ValueSource(nameof(function03))] string[] function,
            [ValueSource(nameof(constants))] string num,
            [ValueSource(nameof(constants))] string num2)
        {
            // PREV maps to delay and XOR to xor. The bracket inside PREV keeps its parentheses, so
            // the expected text is "delay(({num} xor {num2}) + 2)".
            var strIn = $"{function[0]}(({num} + {Syntax.WrapVariableIPE("var01")});MAJOR({num} * {num2};4);PREV(({num} XOR {num2}) + 2))";
            var strOut = $"{function[1]}(({num} + {Syntax.WrapVariableCTC("var01")}),max({num} * {num2},4)," +
                      $"delay(({num} xor {num2}) + 2))";
            var toTest =
                new FormulaSyntaxConverter(strIn)
                    .ExpressionCTC;
            Assert.AreEqual(strOut, toTest);
        }


        // Test "Function(X;Y;Z)" (X => Function with output SCALAR, Y => Constant, Z => Constant)
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_FunctionConstantConstant(
            [ValueSource(nameof(function03))] string[] function,
            [ValueSource(nameof(constants))] string num,
            [ValueSource(nameof(constants))] string num2,
            [ValueSource(nameof(constants))] string num3)
        {
            // This test has a third constants source, so it runs once for each function pair times
            // every combination of three constants. TFF maps to tff, and the literal 90 inside COS
            // is passed through unchanged.
            var strIn =
                $"{function[0]}(TFF({num} / ({num2} - COS(90 / {num3})));{num2};{num3})";
            var strOut =
                $"{function[1]}(tff({num} / ({num2} - cos(90 / {num3})))," +
                $"{num2},{num3})";
            var toTest =
                new FormulaSyntaxConverter(strIn)
                    .ExpressionCTC;
            Assert.AreEqual(strOut, toTest);
        }

        // Test "Function(X;Y;Z)" (X => Function with output SCALAR, Y => Constant, Z => Variable)
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_FunctionConstantVariable(
            [ValueSource(nameof(function03))] string[] function,
            [ValueSource(nameof(constants))] string num,
            [ValueSource(nameof(constants))] string num2)
        {
            // TESTMASK maps to test_mask, not just a lower-cased name. The ';' inside COUNT must
            // become ',' while the outer separators are converted too, so nested argument lists
            // are handled at every depth.
            var strIn =
                $"{function[0]}(TESTMASK({num} AND (COUNT({num};{num2}) + 1 / {num}));{num2};{Syntax.WrapVariableIPE("var1")})";
            var strOut =
                $"{function[1]}(test_mask({num} and (count({num},{num2}) + 1 / {num}))," +
                $"{num2},{Syntax.WrapVariableCTC("var1")})";
            var toTest =
                new FormulaSyntaxConverter(strIn)
                    .ExpressionCTC;
            Assert.AreEqual(strOut, toTest);
        }

        // Test "Function(X;Y;Z)" (X => Function with output Scalar, Y => Constant, Z => Bracket with result SCALAR)
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_FunctionConstantBracket(
            [ValueSource(nameof(function03))] string[] function,
            [ValueSource(nameof(constants))] string num,
            [ValueSource(nameof(constants))] string num2)
        {
            // SIGN nested inside SIN must come out as sign inside sin. The third argument is a
            // bracket of constants that keeps its parentheses.
            var strIn =
                $"{function[0]}(SIN(SIGN({num}) * {num2});{num2};({num} * {num2}))";
            var strOut =
                $"{function[1]}(sin(sign({num}) * {num2})," +
                $"{num2},({num} * {num2}))";
            var toTest =
                new FormulaSyntaxConverter(strIn)
                    .ExpressionCTC;
            Assert.AreEqual(strOut, toTest);
        }

        // Test "Function(X;Y;Z)" (X => Function with output SCALAR, Y => Constant, Z => Function with output SCALAR)
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_FunctionConstantFunction(
            [ValueSource(nameof(function03))] string[] function,
            [ValueSource(nameof(constants))] string num,
            [ValueSource(nameof(constants))] string num2)
        {
            // DIFF maps to stddiff, while ATAN and ABS are only lower-cased. This shows that some
            // names are renamed and others are not.
            var strIn =
                $"{function[0]}(ATAN(DIFF({num}) * {num2});{num2};ABS({num2} * {num}))";
            var strOut =
                $"{function[1]}(atan(stddiff({num}) * {num2})," +
                $"{num2},abs({num2} * {num}))";
            var toTest =
                new FormulaSyntaxConverter(strIn)
                    .ExpressionCTC;
            Assert.AreEqual(strOut, toTest);
        }

        // Test "Function(X;Y;Z)" (X => Bracket, Y => Variable, Z => Constant)
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_FunctionVariableConstant(
            [ValueSource(nameof(function03))] string[] function,
            [ValueSource(nameof(constants))] string num,
            [ValueSource(nameof(constants))] string num2)
        {
            // A bracket around a single constant keeps its parentheses, so "({num})" appears
            // unchanged as the first output argument.
            var strIn =
                $"{function[0]}(({num});{Syntax.WrapVariableIPE("var1")};{num2})";
            var strOut =
                $"{function[1]}(({num})," +
                $"{Syntax.WrapVariableCTC("var1")},{num2})";
            var toTest =
                new FormulaSyntaxConverter(strIn)
                    .ExpressionCTC;
            Assert.AreEqual(strOut, toTest);
        }

        /// <summary>
        /// Checks a function whose first argument is a % expression with a literal left operand and
        /// whose other two arguments are different variables. Only one constants source is used, so
        /// this method has fewer cases than its neighbours.
        /// </summary>
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_FunctionVariableVariable(
            [ValueSource(nameof(function03))] string[] function,
            [ValueSource(nameof(constants))] string num)
        {
            // The % takes the literal 2 on its left and the whole following bracket on its right:
            // "2 % (B)" must become "fmod(2,(B))", with ABS inside B lower-cased to abs.
            var strIn =
                $"{function[0]}(2 % (({num} - 1) * {num} / ABS({num}));{Syntax.WrapVariableIPE("var1")};{Syntax.WrapVariableIPE("var2")})";
            var strOut =
                $"{function[1]}(fmod(2,(({num} - 1) * {num} / abs({num})))," +
                $"{Syntax.WrapVariableCTC("var1")},{Syntax.WrapVariableCTC("var2")})";
            var toTest =
                new FormulaSyntaxConverter(strIn)
                    .ExpressionCTC;
            Assert.AreEqual(strOut, toTest);
        }

        // Test "Function(X;Y;Z)" (X => Function, Y => Variable, Z => Bracket)
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_FunctionVariableBracket(
            [ValueSource(nameof(function03))] string[] function,
            [ValueSource(nameof(constants))] string num,
            [ValueSource(nameof(constants))] string num2)
        {
            // FLOOR maps to floor. The expected output fits in one interpolated string, with no
            // pieces joined by +.
            var strIn =
                $"{function[0]}(FLOOR({num} + {num2});{Syntax.WrapVariableIPE("var1")};({num2} * {num}))";
            var strOut =
                $"{function[1]}(floor({num} + {num2}),{Syntax.WrapVariableCTC("var1")},({num2} * {num}))";
            var toTest =
                new FormulaSyntaxConverter(strIn)
                    .ExpressionCTC;
            Assert.AreEqual(strOut, toTest);
        }

        // Test "Function(X;Y;Z)" (X => Function with Variable input 'SCALAR', Y => Variable, Z => Function)
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_FunctionVariableFunction(
            [ValueSource(nameof(function03))] string[] function,
            [ValueSource(nameof(constants))] string num,
            [ValueSource(nameof(constants))] string num2)
        {
            // The first argument is the expression from the BracketVariableFunction test, wrapped
            // in LN instead of an outer bracket. The fmod rewrite therefore has to happen inside
            // an ln call, giving "ln({num} / fmod((...),(...)))".
            var strIn =
                $"{function[0]}(LN({num} / (EXP({Syntax.WrapVariableIPE("var1")}) - {num2}) % (LN({num2}) - {num}));{Syntax.WrapVariableIPE("var1")};TIME({num} * {num2}))";
            var strOut =
                $"{function[1]}(ln({num} / fmod((exp({Syntax.WrapVariableCTC("var1")}) - {num2}),(ln({num2}) - {num})))," +
                $"{Syntax.WrapVariableCTC("var1")},time({num} * {num2}))";
            var toTest =
                new FormulaSyntaxConverter(strIn)
                    .ExpressionCTC;
            Assert.AreEqual(strOut, toTest);
        }

        // Test "Function(X;Y;Z)" (X => Function with Output SCALAR, Y => Bracket, Z => Constant)
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_FunctionBracketConstant(
            [ValueSource(nameof(function03))] string[] function,
            [ValueSource(nameof(constants))] string num,
            [ValueSource(nameof(constants))] string num2)
        {
            // ROUND maps to rint, which is a rename rather than a lower-casing of the input name.
            var strIn =
                $"{function[0]}(ROUND({num} - {num2});({num} * {num2});{num2})";
            var strOut =
                $"{function[1]}(rint({num} - {num2}),({num} * {num2})," +
                $"{num2})";
            var toTest =
                new FormulaSyntaxConverter(strIn)
                    .ExpressionCTC;
            Assert.AreEqual(strOut, toTest);
        }

        // Test "Function(X;Y;Z)" (X => Function with Output SCALAR, Y => Bracket, Z => Variable)
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_FunctionBracketVariable(
            [ValueSource(nameof(function03))] string[] function,
            [ValueSource(nameof(constants))] string num,
            [ValueSource(nameof(constants))] string num2)
        {
            // EDGE_NEG is only lower-cased to edge_neg, and its underscore is kept.
            var strIn =
                $"{function[0]}(EDGE_NEG({num} * {Syntax.WrapVariableIPE("var1")});({num} * {num2});{Syntax.WrapVariableIPE("var1")})";
            var strOut =
                $"{function[1]}(edge_neg({num} * {Syntax.WrapVariableCTC("var1")}),({num} * {num2})," +
                $"{Syntax.WrapVariableCTC("var1")})";
            var toTest =
                new FormulaSyntaxConverter(strIn)
                    .ExpressionCTC;
            Assert.AreEqual(strOut, toTest);
        }

        // Test "Function(X;Y;Z)" (X => Function with Variable Inpuit; Y => Bracket; Z => Bracket)
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_FunctionBracketBracket(
            [ValueSource(nameof(function03))] string[] function,
            [ValueSource(nameof(constants))] string num,
            [ValueSource(nameof(constants))] string num2)
        {
            // ABS directly around a variable converts both the function name and the variable
            // wrapping, giving "abs({CTC variable})".
            var strIn =
                $"{function[0]}(ABS({Syntax.WrapVariableIPE("var1")});({num} * {num2});({num2} / {num}))";
            var strOut =
                $"{function[1]}(abs({Syntax.WrapVariableCTC("var1")}),({num} * {num2})," +
                $"({num2} / {num}))";
            var toTest =
                new FormulaSyntaxConverter(strIn)
                    .ExpressionCTC;
            Assert.AreEqual(strOut, toTest);
        }
        //Test 'Function(X;Y;Z)' (X - Function with Output SCALAR; Y - Bracket; Z - Function with SCALAR)
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_FunctionBracketFunction(
            [ValueSource(nameof(function03))] string[] function,
            [ValueSource(nameof(constants))] string num,
            [ValueSource(nameof(constants))] string num2)
        {
            // The pow rewrite happens inside TAN's argument, so the result is
            // "tan(pow({num},{num2}) - {num})". The "- {num}" stays outside pow.
            var strIn =
                $"{function[0]}(TAN({num}^{num2} - {num});({num} * {num2});MINOR({num2} / {num};2))";
            var strOut =
                $"{function[1]}(tan(pow({num},{num2}) - {num})," +
                $"({num} * {num2}),min({num2} / {num},2))";
            var toTest =
                new FormulaSyntaxConverter(strIn)
                    .ExpressionCTC;
            Assert.AreEqual(strOut, toTest);
        }

        // Test "Function(X;Y;Z)" (X => Function with Output SCALAR; Y => Function with output SCALAR; Z => Constant)
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_FunctionFunctionConstant(
            [ValueSource(nameof(function03))] string[] function,
            [ValueSource(nameof(constants))] string num,
            [ValueSource(nameof(constants))] string num2)
        {
            // INT maps to sampleint_up. This is the same input as the BracketFunctionConstant
            // case, except that INT replaces the outer bracket.
            var strIn =
                $"{function[0]}(INT({Syntax.WrapVariableIPE("varX")} + EXP({num}));MAJOR({num} * {num2};4);{num2})";
            var strOut =
                $"{function[1]}(sampleint_up({Syntax.WrapVariableCTC("varX")} + exp({num}))," +
                $"max({num} * {num2},4),{num2})";
            var toTest =
                new FormulaSyntaxConverter(strIn)
                    .ExpressionCTC;
            Assert.AreEqual(strOut, toTest);
        }

        // Test "Function(X;Y;Z)" (X => Function with Variable input; Y => Function with output SCALAR; Z => Variable)
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_FunctionFunctionVariable(
            [ValueSource(nameof(function03))] string[] function,
            [ValueSource(nameof(constants))] string num,
            [ValueSource(nameof(constants))] string num2)
        {
            // ACOS is only lower-cased. Its argument is the SIN and ATAN expression from the
            // BracketFunctionVariable case, so deep nesting with a variable must convert the same
            // way under another function.
            var strIn =
                $"{function[0]}(ACOS(SIN({num2} * (ATAN({Syntax.WrapVariableIPE("var01")}) - {num}) / {num2}) + {num});" +
                $"MAJOR({num} * {num2};4);{Syntax.WrapVariableIPE("varX")})";
            var strOut =
                $"{function[1]}(acos(sin({num2} * (atan({Syntax.WrapVariableCTC("var01")}) - {num}) / {num2}) + {num}),"+
                $"max({num} * {num2},4),{Syntax.WrapVariableCTC("varX")})";
            var toTest =
                new FormulaSyntaxConverter(strIn)
                    .ExpressionCTC;
            Assert.AreEqual(strOut, toTest);
        }

        // Test "Function(X;Y;Z)" (X => Function with Variable input; Y => Function with output SCALAR; Z => Bracket)
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_FunctionFunctionBracket(
            [ValueSource(nameof(function03))] string[] function,
            [ValueSource(nameof(constants))] string num,
            [ValueSource(nameof(constants))] string num2)
        {
            // SINH wraps the first argument of the BracketFunctionBracket case, so the expected
            // text is "sinh(cos(shr(cosh(...),2)) + 1)": the shr rewrite has to happen two calls
            // deep.
            var strIn =
                $"{function[0]}(SINH(COS(COSH(SQRT(EXP({num}) * SIN(SINH({num2})) / {num}) - ({num} * {num2})) >> 2) + 1);" +
                $"MAJOR({num} * {num2};4);(({num} AND {num2}) + 2))";
            var strOut =
                $"{function[1]}(sinh(cos(shr(cosh(sqrt(exp({num}) * sin(sinh({num2})) / {num}) - ({num} * {num2})),2)) + 1)," +
                $"max({num} * {num2},4),(({num} and {num2}) + 2))";
            var toTest =
                new FormulaSyntaxConverter(strIn)
                    .ExpressionCTC;
            Assert.AreEqual(strOut, toTest);
        }

        // Test "Function(X;Y;Z)" (X => Function with Variable input; Y => Function with output SCALAR; Z => Function)
        [Test]
        public void ConvertToCTC_FunctionWithThreeFollowingArguments_FunctionFunctionFunction(
            [ValueSource(nameof(function03))] string[] function,
            [ValueSource(nameof(constants))] string num,
            [ValueSource(nameof(constants))] string num2)
        {
            // TESTMASKS maps to test_masks, and its two arguments separated by ';' become ','.
            // This makes the first argument itself a multi-argument function inside the outer
            // three-argument call.
            var strIn =
                $"{function[0]}(TESTMASKS({num} + {Syntax.WrapVariableIPE("var01")};{num2});MAJOR({num} * {num2};4);PREV(({num} XOR {num2}) + 2))";
            // The closing "," of this first piece separates the second argument, max, from the
            // third argument, delay, in the second piece.
            var strOut =
                $"{function[1]}(test_masks({num} + {Syntax.WrapVariableCTC("var01")},{num2}),max({num} * {num2},4)," +
                      $"delay(({num} xor {num2}) + 2))";
            var toTest =
                new FormulaSyntaxConverter(strIn)
                    .ExpressionCTC;
            Assert.AreEqual(strOut, toTest);
        }
    }
}

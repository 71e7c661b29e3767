/*
 * Tests the calculation engine through its public calls: evaluating an expression string,
 * rejecting a malformed one, aggregating readings and evaluating a program whose source is
 * replaced before use.
 */
using ComponentArt.Silverlight.DataVisualization.CalcEngine;
using Xunit;

namespace DigitalDashboard.Tests
{
    public class CalcEngineTests
    {
        [Fact]
        public void EvaluatesAParenthesizedArithmeticExpression()
        {
            object result = new ExpressionEvaluator().Evaluate("(150 - 120) * 2 / 3", null);

            // 150 - 120 = 30, then 30 * 2 / 3 = 20; comparing to six decimal places lets division
            // rounding pass.
            Assert.Equal(20.0, System.Convert.ToDouble(result), 6);
        }

        [Fact]
        public void RejectsAMalformedExpression()
        {
            ExpressionEvaluatorException error = Assert.Throws<ExpressionEvaluatorException>(
                () => new ExpressionEvaluator().Evaluate("120 * * 3", null));
            // The exception keeps the whole expression as given, not just the bad part.
            Assert.Equal("120 * * 3", error.SourceCode);
            // A string literal cut off right after a backslash is reported as a syntax error too.
            Assert.Throws<ExpressionEvaluatorException>(
                () => new ExpressionEvaluator().Evaluate("'abc\\", null));
        }

        [Fact]
        public void ThreeEqualReadingsHaveAZeroStandardDeviation()
        {
            Aggregate readings = new Aggregate();
            readings.Process(0.1);
            readings.Process(0.1);
            readings.Process(0.1);

            // Compared exactly, so summing 0.1 three times must leave no rounding remainder in the
            // variance.
            Assert.Equal(0.0, readings.Variance);
            Assert.Equal(0.0, readings.StdDev);
        }

        [Fact]
        public void AProgramGivenNewSourceEvaluatesOnlyTheNewFormula()
        {
            CalcProgram program = new CalcProgram { Source = "1 * 'x'" };
            // The first source multiplies a number by a string, so a result of 10 shows only this
            // source is evaluated.
            program.Source = "2 * 5";

            ExpressionEvaluator evaluator = new ExpressionEvaluator { RootNode = program };

            // The cast picks the Evaluate overload that takes a context.
            Assert.Equal(10.0, System.Convert.ToDouble(evaluator.Evaluate((ExpressionEvaluationContext)null)), 6);
        }
    }
}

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

            Assert.Equal(20.0, System.Convert.ToDouble(result), 6);
        }

        [Fact]
        public void RejectsAMalformedExpression()
        {
            ExpressionEvaluatorException error = Assert.Throws<ExpressionEvaluatorException>(
                () => new ExpressionEvaluator().Evaluate("120 * * 3", null));
            Assert.Equal("120 * * 3", error.SourceCode);
        }
    }
}

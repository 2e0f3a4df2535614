using ReviewerServices.Logging;
using Xunit;

namespace Reviewer.Tests;

public class ExceptionHandlingTests
{
    [Fact]
    public void DescribeFlattensAggregateIntoOneLinePerInnerException()
    {
        var ex = new AggregateException(new InvalidOperationException("first"), new ArgumentException("second"));
        // Describe puts each inner exception on its own line, message first and then type. A
        // trailing newline leaves no extra entry after the split.
        var lines = ExceptionHandling.Describe(ex).Split('\n', StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal(2, lines.Length);
        Assert.StartsWith("first; System.InvalidOperationException", lines[0]);
        Assert.StartsWith("second; System.ArgumentException", lines[1]);
    }
}

using System;
using System.IO;
using Player;
using Xunit;

// Base of the game tests: the host's printing is captured, and the engine's caught exceptions
// (written to stderr as "[exception] ...") fail the test.
public abstract class GameTest : IDisposable
{
    protected readonly StringWriter output = new StringWriter();
    readonly StringWriter errors = new StringWriter();
    readonly TextWriter oldError = Console.Error;

    protected GameTest()
    {
        Host.Out = output;
        Console.SetError(errors);
    }

    public void Dispose()
    {
        Console.SetError(oldError);
        Host.Out = Console.Out;
    }

    protected void NoExceptions() => Assert.DoesNotContain("[exception]", errors.ToString());
}

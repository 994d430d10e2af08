/// <summary>
/// Pairs a source with a message; ToString joins them as "source: message" for the error log.
/// </summary>
public class ErrorMessage
{
    public ErrorMessage(string source, string message)
    {
        mSource = source;
        mMessage = message;
    }

    public override string ToString()
    {
        return mSource + ": " + mMessage;
    }

    private string mSource;
    private string mMessage;
}

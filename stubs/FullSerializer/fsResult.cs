// Stand-in for FullSerializer's fsResult: the outcome of a (de)serialization.
namespace FullSerializer
{
    public struct fsResult
    {
        public static readonly fsResult Success = new fsResult();

        public string FormattedMessages { get; private set; }
        public bool Failed => FormattedMessages != null;

        public static fsResult Fail(string message) => new fsResult { FormattedMessages = message ?? "failed" };
    }
}

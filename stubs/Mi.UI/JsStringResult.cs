// Stand-in for Mi.Common's JsStringResult (the vendor's library, not served): the text a bridge
// method hands back to the page, made from a string.
namespace Mi.Common
{
    public class JsStringResult
    {
        public string Value { get; private set; }

        public static implicit operator JsStringResult(string value)
        {
            return new JsStringResult { Value = value };
        }

        public override string ToString()
        {
            return Value;
        }
    }
}

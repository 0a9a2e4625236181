namespace BelveNex.Plugins.Network.Dataset
{
    /// <summary>
    /// One problem found in a message or receipt.
    /// </summary>
    public class ErrorData
    {
        public ErrorData(string type, string summary, int code, string description)
        {
            Type = type;
            Summary = summary;
            Code = code;
            Description = description;
        }

        /// <summary>The step that found it: Decryption, Signature, Certificate or Receipt.</summary>
        public string Type { get; set; }

        public string Summary { get; set; }

        public int Code { get; set; }

        public string Description { get; set; }
    }
}

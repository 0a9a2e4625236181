namespace BelveNex.Plugins.Network.Binders.AS2
{
    /// <summary>
    /// A date a step may give, such as &lt;MessageDate DateTimeExpression="2026-12-18 10:00" /&gt;.
    /// </summary>
    public class DatePart
    {
        public string DateTimeExpression { get; set; }

        /// <summary>True when the step gave a date.</summary>
        internal static bool IsSet(DatePart part)
        {
            return part != null && !string.IsNullOrEmpty(part.DateTimeExpression);
        }
    }
}

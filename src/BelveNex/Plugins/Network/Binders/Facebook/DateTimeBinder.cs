namespace BelveNex.Plugins.Network.Binders.Facebook
{
    /// <summary>
    /// A date and time of a file filter option, as the user wrote it.
    /// </summary>
    public class DateTimeBinder
    {
        public string DateTimeExpression { get; set; }
    }
}

namespace ConnectionWebPartSample
{
    /// <summary>
    /// The contrat that the Provider and Consumer share. 
    /// This Message is common to both WebParts and have only
    /// the Message as property to display the contrats to
    /// both Consumer and Provider Web Parts.
    /// </summary>
    public interface IWebPartMessageContract
    {
        /// <summary>
        /// The Message as Property
        /// </summary>
        string Message { get; set; }
    }
}

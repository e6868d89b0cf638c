namespace ConnectionWebPartSample
{
    /// <summary>
    /// Defines the class wants to recieve this contrat.
    /// </summary>
    public interface ICustomerOrderMessageContract
    {
        /// <summary>
        /// This carries the selected customer ID from Customers to Orders; null means no customer
        /// has been chosen yet.
        /// </summary>
        string Message { get; set; }
    }

}

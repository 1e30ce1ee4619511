namespace DE.Daltedor.SharePoint.Common.Deployment.Administration
{
    /// <summary>
    /// Defines a timer action period
    /// </summary>
    public enum Period
    {
        /// <summary>
        /// The hourly timer action period.
        /// </summary>
        Hourly,

        /// <summary>
        /// The daily timer action period.
        /// </summary>
        Daily,

        /// <summary>
        /// The weekly timer action period.
        /// </summary>
        Weekly,

        /// <summary>
        /// The monthly timer action period.
        /// </summary>
        Monthly,

        /// <summary>
        /// The yearly timer action period.
        /// </summary>
        Yearly
    }
}

namespace Estimating
{
    /// <summary>
    /// General details of a project: identity, client, dimensions and price.
    /// </summary>
    public sealed class ProjectDetails
    {
        /// <summary>
        /// Plain data holder with no checks. Strings default to empty rather than null, and numbers
        /// default to zero.
        /// </summary>
        public long Id { get; set; }
        public string Name { get; set; } = "";
        public string Number { get; set; } = "";
        public string Client { get; set; } = "";
        public string Address { get; set; } = "";
        public double Length { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Weight { get; set; }
        public double Price { get; set; }
        public string Notes { get; set; } = "";
    }
}

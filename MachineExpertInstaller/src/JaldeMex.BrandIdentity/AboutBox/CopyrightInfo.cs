namespace JaldeMex.BrandIdentity.AboutBox
{
    /// <summary>
    /// The copyright line of an about box, e.g. "© 2024 JaldeMex".
    /// </summary>
    public class CopyrightInfo
    {
        public CopyrightInfo(string holder, string year)
        {
            Holder = holder;
            Year = year;
        }

        public string Holder { get; }

        public string Year { get; }

        public string Text => "\u00A9 " + Year + " " + Holder;
    }
}

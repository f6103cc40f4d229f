namespace MisaFen.Model
{
    /// <summary>
    /// Stavy objednávky
    /// </summary>
    public enum OrderStatus { Neznámý, Rozpracovaná, Dokončená, Dokončená_Audity }
}

namespace MisaFen.Model
{
    /// <summary>
    /// Úrovně oprávnění
    /// </summary>
    public enum Opravneni { BEZ_OPRÁVNĚNÍ, ČTENÍ, ČTENÍ_ZÁPIS, ČTENÍ_ZÁPIS_MAZÁNÍ, ČTENÍ_ZÁPIS_MAZÁNÍ_PRÁVA }
}

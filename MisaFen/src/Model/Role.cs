namespace MisaFen.Model
{
    /// <summary>
    /// Role v systému
    /// </summary>
    public enum Role { Uživatel = 1, Administrator = 2 }
}

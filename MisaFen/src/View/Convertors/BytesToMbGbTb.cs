/*
 * Turns a size in bytes into text with the largest fitting unit, for example 1536 into "1,5 KB" in
 * a Czech culture.
 */
namespace MisaFen.View.Convertors
{
    public class BytesToMbGbTb
    {
        private static readonly string[] Jednotky = { "B", "KB", "MB", "GB", "TB" };

        public static string SizeSuffix(double velikost)
        {
            var jednotka = 0;
            while (velikost >= 1024 && jednotka < Jednotky.Length - 1)
            {
                velikost /= 1024;
                jednotka++;
            }
            return $"{velikost:0.#} {Jednotky[jednotka]}";
        }
    }
}

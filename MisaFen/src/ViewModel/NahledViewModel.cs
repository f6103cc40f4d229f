/*
 * Holds a file path for a preview view and demands an authenticated current principal when
 * constructed.
 */
using System.Security.Permissions;

namespace MisaFen.ViewModel
{
    [PrincipalPermission(SecurityAction.Demand, Authenticated = true)]
    public class NahledViewModel
    {
        public string CestaKSouboru { get; set; }  

        public NahledViewModel(string cestaKSouboru)
        {
            CestaKSouboru = cestaKSouboru;
        }

    }
}

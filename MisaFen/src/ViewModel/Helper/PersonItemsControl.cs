/*
 * Wraps a Person for list display, deriving name, role and initials from it on each read, plus a
 * selection flag and a permission level.
 */
using System.Linq;

namespace MisaFen.ViewModel.Helper
{
    public class PersonItemsControl
    {
        public PersonItemsControl(Model.Person person)
        {
            Person = person;
        }

        public Model.Person Person { get; set; }
        public string CeleJmeno { get { return $"{Person.Jmeno} {Person.Prijmeni}"; } }
        public string Role { get { return $"{Person.RoleOsoby}"; } }
        /// <summary>
        /// First throws on an empty name, so both names need at least one character; names starting
        /// with A and B give AB.
        /// </summary>
        public string Iniciala { get { return $"{Person.Jmeno.First()}{Person.Prijmeni.First()}"; } }

        public bool IsSelected { get; set; }

        public Model.Opravneni Opravneni { get; set; }

    }
}

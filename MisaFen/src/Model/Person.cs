/*
 * User entity that also serves as the IIdentity wrapped by Principal. Data annotations on its
 * properties feed BaseModel validation, and each setter raises PropertyChanged without asking for
 * validation. The string setters return early when the value is unchanged, while RoleOsoby
 * notifies on every assignment.
 */
using MisaFen.Annotations;
using LiteDB;
using System.ComponentModel.DataAnnotations;
using System.Security.Principal;

namespace MisaFen.Model
{
    public class Person : BaseModel, IIdentity
    {
        private string _email;
        private string _heslo;
        private string _jmeno;
        private string _prijmeni;
        private Role _roleOsoby;
        private string _uzivatelskeJmeno;

        /// <summary>
        /// Returns a fresh one-element array holding the enum name of the role, which
        /// Principal.IsInRole searches.
        /// </summary>
        public string[] Roles
        {
            get { return new string[] { _roleOsoby.ToString() }; }
        }

        [Required(ErrorMessage = "Email musí být vyplněn")]
        [EmailAddress]
        public string Email
        {
            get => _email;
            set
            {
                if (value == _email) return;
                _email = value;
                OnPropertyChanged("Email");
            }
        }

        [Required(ErrorMessage = "Vyberte roli osoby")]
        public Role RoleOsoby
        {
            get => _roleOsoby;
            set
            {
                _roleOsoby = value;
                OnPropertyChanged("RoleOsoby");
            }
        }

        [Required(ErrorMessage = "Jméno musí být vyplněno")]
        public string Jmeno
        {
            get => _jmeno;
            set
            {
                if (value == _jmeno) return;
                _jmeno = value;
                OnPropertyChanged("Jmeno");
            }
        }

        [Required(ErrorMessage = "Přijmení musí být vyplněno")]
        public string Prijmeni
        {
            get => _prijmeni;
            set
            {
                if (value == _prijmeni) return;
                _prijmeni = value;
                OnPropertyChanged("Prijmeni");
            }
        }

        [Required(ErrorMessage = "Uživatelské jméno musí být vyplněno")]
        public string UzivatelskeJmeno
        {
            get => _uzivatelskeJmeno;
            set
            {
                if (value == _uzivatelskeJmeno) return;
                _uzivatelskeJmeno = value;
                OnPropertyChanged("UzivatelskeJmeno");
            }
        }

        /// <summary>
        /// A null or empty value fails Required; MinLength then rejects, for example, a 7-character
        /// value and accepts an 8-character one.
        /// </summary>
        [Required(ErrorMessage = "Heslo musí být vyplněno")]
        [MinLength(8, ErrorMessage = "Heslo musí mít alespoň 8 znaků")]
        public string Heslo
        {
            get => _heslo;
            set
            {
                if (value == _heslo) return;
                _heslo = value;
                OnPropertyChanged("Heslo");
            }
        }

        public string IdentifikatorOsoby { get; set; }

        /// <summary>
        /// With Jmeno null and Prijmeni set, the result starts with a space.
        /// </summary>
        public string CeleJmeno
        {
            get { return $"{Jmeno} {Prijmeni}"; }
        }

        /// <summary>
        /// IIdentity.Name gives only Jmeno, not the full name, and is not stored.
        /// </summary>
        [BsonIgnore]
        public string Name
        {
            get { return Jmeno; }
        }

        [BsonIgnore]
        public string AuthenticationType
        {
            get { return "Main authentication"; }
        }

        [BsonIgnore]
        public bool IsAuthenticated
        {
            // Here, authenticated means only that IdentifikatorOsoby holds a non-empty string.
            get { return !string.IsNullOrEmpty(IdentifikatorOsoby); }
        }

        public override string ToString()
        {
            return CeleJmeno;
        }
    }
}

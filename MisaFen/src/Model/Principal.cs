/*
 * IPrincipal over a Person: the explicit Identity returns that same Person, and IsInRole compares
 * the given string to the single role name with exact, case-sensitive equality.
 */
using System;
using System.Linq;
using System.Security.Principal;

namespace MisaFen.Model
{
    public class Principal : IPrincipal
    {
        public Person Identity { get; set; }

        IIdentity IPrincipal.Identity
        {
            get
            {
                return this.Identity;
            }
        }

        public bool IsInRole(string role)
        {
            return Identity.Roles.Contains(role);
        }
    }
}

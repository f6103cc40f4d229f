/*
 * Stand-in for the CloneExtensions library, which the NuGet registry here does not serve. GetClone
 * makes a deep copy by copying every field; strings and other immutable values are shared, event
 * handlers are not copied, and an object met twice is copied once.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace CloneExtensions
{
    public static class CloneFactory
    {
        public static T GetClone<T>(this T source)
        {
            return (T)Kopiruj(source, new Dictionary<object, object>(new ReferenceComparer()));
        }

        private static object Kopiruj(object zdroj, Dictionary<object, object> hotove)
        {
            if (zdroj == null || zdroj is string || zdroj is Delegate || zdroj.GetType().IsPrimitive || zdroj.GetType().IsEnum)
                return zdroj is Delegate ? null : zdroj;
            var typ = zdroj.GetType();
            if (!typ.IsValueType && hotove.TryGetValue(zdroj, out var existujici))
                return existujici;

            if (zdroj is Array pole)
            {
                var kopiePole = (Array)pole.Clone();
                hotove[zdroj] = kopiePole;
                var indexy = new int[pole.Rank];
                for (var i = 0; i < pole.Length; i++)
                {
                    var zbytek = i;
                    for (var r = pole.Rank - 1; r >= 0; r--)
                    {
                        indexy[r] = pole.GetLowerBound(r) + zbytek % pole.GetLength(r);
                        zbytek /= pole.GetLength(r);
                    }
                    kopiePole.SetValue(Kopiruj(pole.GetValue(indexy), hotove), indexy);
                }
                return kopiePole;
            }

            var kopie = FormatterServices.GetUninitializedObject(typ);
            if (!typ.IsValueType)
                hotove[zdroj] = kopie;
            for (var t = typ; t != null; t = t.BaseType)
            {
                foreach (var pole2 in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    pole2.SetValue(kopie, Kopiruj(pole2.GetValue(zdroj), hotove));
            }
            return kopie;
        }

        private class ReferenceComparer : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y) => ReferenceEquals(x, y);
            public int GetHashCode(object obj) => RuntimeHelpers.GetHashCode(obj);
        }
    }
}

/*
 * Passes messages between view models that hold no reference to each other. A callback registered
 * under a name runs each time NotifyColleagues is called with that name, in order of registration;
 * a typed callback gets the message's parameter.
 */
using System;
using System.Collections.Generic;

namespace MisaFen.ViewModel.Helper
{
    public class Messenger
    {
        private readonly Dictionary<string, List<Action<object>>> _prijemci = new Dictionary<string, List<Action<object>>>();

        public void Register(string zprava, Action callback)
        {
            Register(zprava, (object parametr) => callback());
        }

        public void Register<T>(string zprava, Action<T> callback)
        {
            lock (_prijemci)
            {
                if (!_prijemci.TryGetValue(zprava, out var seznam))
                    _prijemci[zprava] = seznam = new List<Action<object>>();
                seznam.Add(parametr => callback((T)parametr));
            }
        }

        public void NotifyColleagues(string zprava, object parametr = null)
        {
            List<Action<object>> seznam;
            lock (_prijemci)
            {
                if (!_prijemci.TryGetValue(zprava, out seznam)) return;
                seznam = new List<Action<object>>(seznam);
            }
            foreach (var callback in seznam)
                callback(parametr);
        }
    }
}

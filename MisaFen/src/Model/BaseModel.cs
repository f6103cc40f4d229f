/*
 * Base for persisted, bindable entities: it supplies the LiteDB key, equality by Id,
 * property-change notification and data-annotation validation reported through
 * INotifyDataErrorInfo. Validation runs Validator over the whole object and stores messages per
 * member name in a concurrent dictionary. For each member it clears or sets, it raises
 * PropertyChanged for IsValid and then ErrorsChanged. Subclass setters call OnPropertyChanged, and
 * passing validate true starts a background validation for one property. One lock serializes
 * validation runs, while error reads go to the dictionary without it.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MisaFen.Annotations;
using LiteDB;
// ReSharper disable ExplicitCallerInfoArgument

namespace MisaFen.Model
{
    public abstract class BaseModel : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        /// <summary>
        /// A key is present only while the latest validation reported messages for that member.
        /// </summary>
        private readonly ConcurrentDictionary<string, List<string>> _errors = new ConcurrentDictionary<string, List<string>>();
        private readonly object _lock = new object();

        [BsonId]
        public int Id { get; set; }

        public bool IsValid
        {
            get
            {
                return !HasErrors;
            }
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// Returns null, not an empty sequence, for a member with no stored errors; a null name
        /// makes ConcurrentDictionary throw ArgumentNullException.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            List<string> errors;
            _errors.TryGetValue(propertyName, out errors);

            return errors;
        }

        public bool HasErrors
        {
            get
            {
                return _errors.Any(kv => kv.Value != null && kv.Value.Count > 0);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null, bool validate = false)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            if (validate)
                ValidateOneAsync(propertyName);
        }

        /// <summary>
        /// Two unsaved entities of the same type both have Id 0 and so compare equal.
        /// </summary>
        protected bool Equals(BaseModel other)
        {
            return Id == other.Id;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;

            // The exact-type check keeps, for example, a Person and a Zadavatel that share Id 5
            // from comparing equal.
            return obj.GetType() == GetType() && Equals((BaseModel)obj);
        }

        public override int GetHashCode()
        {
            // Equal entities share an Id and so share a hash; changing Id while the entity sits in
            // a hash set leaves it filed under the old hash.
            return Id;
        }

        public void OnErrorsChanged(string propertyName)
        {
            var handler = ErrorsChanged;
            OnPropertyChanged("IsValid", false);
            if (handler != null)
                handler(this, new DataErrorsChangedEventArgs(propertyName));
        }

        public Task ValidateAsync()
        {
            return Task.Run(() => Validate());
        }

        private Task ValidateOneAsync(string propName)
        {
            return Task.Run(() => ValidateOne(propName));
        }

        // ReSharper disable once MemberCanBePrivate.Global
        public void Validate()
        {
            lock (_lock)
            {
                var results = new List<ValidationResult>();
                var context = new ValidationContext(this, null, null);
                // Passing true makes every property attribute run, not only Required.
                Validator.TryValidateObject(this, context, results, true);

                // First pass removes each stored member that no current result names and raises
                // ErrorsChanged for it; ToList snapshots the entries so removing during the loop
                // is allowed.
                foreach (KeyValuePair<string, List<string>> keyValuePair in _errors.ToList())
                {
                    if (results.All(r => r.MemberNames.All(m => m != keyValuePair.Key)))
                    {
                        List<string> value;
                        _errors.TryRemove(keyValuePair.Key, out value);
                        OnErrorsChanged(keyValuePair.Key);
                    }
                }

                // Results are flattened into (result, member) pairs and grouped by member, so a
                // result naming two members stores its message under both; results naming no
                // member drop out and are never stored.
                foreach (var kv in results.SelectMany(validationResult => validationResult.MemberNames, (validationResult, x) => new { validationResult, x })
                                            .GroupBy(a => a.x, a => a.validationResult)
                                            .Select(grouping => grouping))
                {
                    var messages = kv.Select(r => r.ErrorMessage).ToList();

                    // The old list is replaced whole, and ErrorsChanged fires even when the
                    // messages are unchanged.
                    if (_errors.ContainsKey(kv.Key))
                    {
                        List<string> value;
                        _errors.TryRemove(kv.Key, out value);
                    }
                    _errors.TryAdd(kv.Key, messages);
                    OnErrorsChanged(kv.Key);
                }
            }
        }

        /// <summary>
        /// Validates the whole object and clears stale entries as Validate does, but stores only
        /// results that name propertyName. Example: after Heslo is set to a 5-character value, only
        /// the Heslo entry is written, while a still-failing Email entry keeps its earlier
        /// messages.
        /// </summary>
        private void ValidateOne(string propertyName)
        {
            lock (_lock)
            {
                var results = new List<ValidationResult>();
                var context = new ValidationContext(this, null, null);
                Validator.TryValidateObject(this, context, results, true);

                foreach (KeyValuePair<string, List<string>> keyValuePair in _errors.ToList())
                {
                    if (results.All(r => r.MemberNames.All(m => m != keyValuePair.Key)))
                    {
                        List<string> value;
                        _errors.TryRemove(keyValuePair.Key, out value);
                        OnErrorsChanged(keyValuePair.Key);
                    }
                }

                foreach (var kv in results.SelectMany(validationResult => validationResult.MemberNames, (validationResult, x) => new { validationResult, x })
                                            .Where(a => a.validationResult.MemberNames.Contains(propertyName))
                                            .GroupBy(a => a.x, a => a.validationResult)
                                            .Select(grouping => grouping))
                {
                    var messages = kv.Select(r => r.ErrorMessage).ToList();

                    if (_errors.ContainsKey(kv.Key))
                    {
                        List<string> value;
                        _errors.TryRemove(kv.Key, out value);
                    }
                    _errors.TryAdd(kv.Key, messages);
                    OnErrorsChanged(kv.Key);
                }
            }
        }
    }
}

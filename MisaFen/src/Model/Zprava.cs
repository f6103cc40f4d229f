/*
 * Stored message between two Person entities with subject, text and date; only IsRead raises
 * PropertyChanged, so bound views refresh when a message is marked read.
 */
using MisaFen.Annotations;
using LiteDB;
using System;

namespace MisaFen.Model
{
    public class Zprava : BaseModel
    {
        private bool _isRead;

        public Person OdKoho { get; set; }

        public Person Komu { get; set; }

        public string Predmet { get; set; }

        public string TextZpravy { get; set; }

        public DateTime Datum { get; set; }

        public bool IsRead
        {
            get => _isRead;
            set
            {
                _isRead = value;
                OnPropertyChanged("IsRead");
            }
        }

    }
}

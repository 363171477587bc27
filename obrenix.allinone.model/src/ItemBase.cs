/*
 * Base class for list items, holding an index, a value of type T and a display text, with change
 * notification. Subclasses route their own property setters through the shared SetProperty, so
 * every notifying property uses the same equality check.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace obrenix.allinone.model
{
    public class ItemBase<T> : INotifyPropertyChanged
    {

        #region fields

        private int _index;
        private string _text;
        private T _value;

        #endregion fields

        #region constructors

        /// <summary>
        /// Writes the fields directly, so construction raises no events.
        /// </summary>
        public ItemBase(int index, T value, string text)
        {
            _index = index;
            _text = text;
            _value = value;
        }

        #endregion constructors

        #region properties

        public event PropertyChangedEventHandler? PropertyChanged;

        public int Index
        {
            get
            {
                return _index;
            }
            set
            {
                SetProperty(ref _index, value);
            }
        }

        /// <summary>
        /// For a reference type T such as a list, equality is by reference. Mutating the stored
        /// list raises nothing, while assigning a different list raises the event for Value.
        /// </summary>
        public T Value
        {
            get
            {
                return _value;
            }
            set
            {
                SetProperty(ref _value, value);
            }
        }

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                SetProperty(ref _text, value);
            }
        }

        #endregion properties

        /// <summary>
        /// Uses its own type parameter, so subclasses can store fields of any type, not only T.
        /// Setting Index from 2 to 3 raises the event for Index and returns true, while setting 3
        /// again returns false.
        /// </summary>
        protected bool SetProperty<T0>([NotNullIfNotNull(nameof(newValue))] ref T0 field, T0 newValue, [CallerMemberName] string? propertyName = null)
        {
            if (EqualityComparer<T0>.Default.Equals(field, newValue))
            {
                return false;
            }
            field = newValue;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Null event arguments throw. With no subscribers, nothing is invoked.
        /// </summary>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            ArgumentNullException.ThrowIfNull(e);
            PropertyChanged?.Invoke(this, e);
        }

        protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
    }
}

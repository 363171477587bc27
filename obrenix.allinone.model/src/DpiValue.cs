/*
 * An X and Y integer pair that raises PropertyChanged when either value actually changes.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace obrenix.allinone.model
{
    public class DpiValue : INotifyPropertyChanged
    {
        #region fields

        private int _x;
        private int _y;

        #endregion fields

        #region constructors

        public DpiValue(int x, int y)
        {
            _x = x;
            _y = y;
        }

        #endregion constructors

        #region events

        public event PropertyChangedEventHandler? PropertyChanged;

        #endregion events

        #region properties

        public int X
        {
            get
            {
                return _x;
            }
            set
            {
                SetProperty(ref _x, value);
            }
        }

        public int Y
        {
            get
            {
                return _y;
            }
            set
            {
                SetProperty(ref _y, value);
            }
        }

        #endregion properties

        /// <summary>
        /// Compares with the default equality comparer. Setting X from 800 to 800 returns false and
        /// raises nothing, while 800 to 1600 stores the value, raises the event for X and returns
        /// true.
        /// </summary>
        protected bool SetProperty<T>([NotNullIfNotNull(nameof(newValue))] ref T field, T newValue, [CallerMemberName] string? propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, newValue))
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

        /// <summary>
        /// The caller's member name fills the property name when it is not passed.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
    }
}

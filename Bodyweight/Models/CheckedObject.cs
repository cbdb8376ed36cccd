/*
 * Wraps any value with a bindable Checked flag that defaults to false and binds two-way, so a
 * selection control can update it.
 */
using System;
using Xamarin.Forms;

namespace Bodyweight
{
    public class CheckedObject<T> : BindableObject
    {
        public T Object { get; set; }

        public static readonly BindableProperty CheckedProperty =
            BindableProperty.Create<CheckedObject<T>, bool>(p => p.Checked, false, BindingMode.TwoWay);

        public bool Checked
        {
            get { return (bool)GetValue(CheckedProperty); }
            set { SetValue(CheckedProperty, value); }
        }
    }
}

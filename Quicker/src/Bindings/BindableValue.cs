/*
 * Exposes a single WPF dependency property named Value, typed T, on a DependencyObject so a value
 * of any type can serve as a binding target.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Data;

namespace Bindings;

internal sealed class BindableValue<T> : DependencyObject
{
    public T Value
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return default(T);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetBinding(Binding binding)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetBoundValue(object source, string path)
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [SpecialName]
    public static DependencyProperty GetValueProperty()
    {
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public BindableValue()
    {
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    static BindableValue()
    {
        // Static fields are per closed generic type, so this runs once for each T, and each
        // BindableValue<T> registers its own Value property under its own owner type.
        BindableValue<T>.valueProperty = DependencyProperty.Register("Value", typeof(T), typeof(BindableValue<T>));
    }

    private static readonly DependencyProperty valueProperty;
}

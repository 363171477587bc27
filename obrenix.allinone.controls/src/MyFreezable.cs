/*
 * Minimal Freezable whose clone factory creates a fresh instance of itself.
 */
using System.Windows;
namespace obrenix.allinone.controls
{
    public class MyFreezable : Freezable
    {
        protected override Freezable CreateInstanceCore()
        {
            return new MyFreezable();
        }
    }
}

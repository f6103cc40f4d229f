/*
 * Stand-in for WPF's PresentationCore, used only by the tests under Mono, which has no WPF: the
 * types that the tested classes name in their signatures.
 */
namespace System.Windows
{
    public interface IInputElement
    {
    }
}

/*
 * Empty view model with no members beyond those BaseViewModel provides.
 */
namespace MisaFen.ViewModel
{
    public class OrderViewModel : BaseViewModel
    {
    }
}

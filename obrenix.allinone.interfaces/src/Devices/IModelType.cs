/*
 * Contract for a selectable model entry exposing its images and its hover and selection flags.
 */
namespace obrenix.allinone.interfaces.Devices
{
    public interface IModelType
    {
        string ModelImage { get; set; }
        string ModelNameImage { get; set; }
        string SelectedModelNameImage { get; set; }
        bool IsSelected{ get; set; }
        bool IsHover{ get; set; }
    }
}

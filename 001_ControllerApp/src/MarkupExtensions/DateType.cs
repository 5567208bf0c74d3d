/*
 * Enumerates two kinds, Date and Time, with implicit values 0 and 1.
 */
using Xamarin.Forms.Xaml;

namespace ControllerApp.MarkupExtensions
{
    public enum DateType
    {
        Date,
        Time
    }
}

// Stand-in for Prism.Forms (not served here): maps the http://prismlibrary.com XAML namespace to the Prism namespaces XAML uses.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Behaviors")]

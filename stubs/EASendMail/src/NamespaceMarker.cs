// Stand-in for EASendMail (SMTP mail component): the files import the namespace EASendMail but call nothing in it;
// this marker only makes the namespace exist.
namespace EASendMail
{
    internal static class NamespaceMarker
    {
    }
}

/*
 * Wraps a single comment string whose default comes from a.h.놆().
 */
namespace SupremoCS.Common
{
    public class SessionComment
    {
        public string Comment { get; set; } = a.h.놆();
    }
}

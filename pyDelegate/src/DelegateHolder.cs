/*
 * Declares an empty class and three void delegate types that differ only in their parameters.
 */
namespace pyDelegate
{
    public class DelegateHolder
    {
    }

    public delegate void ObjectArgDelegate(object arg);
    public delegate void ArrayArgDelegate(object[] arg);
    public delegate void NoArgDelegate();
}

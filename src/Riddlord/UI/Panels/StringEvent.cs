/*
 * A UnityEvent subclass that carries a single string argument.
 */
namespace Quadanor.Riddlord.UI.Panels
{
    using UnityEngine.Events;

    public class StringEvent : UnityEvent<string>
    {
    }
}

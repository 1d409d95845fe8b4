/*
 * Checks that a listener added to a StringEvent receives the exact string passed to Invoke.
 */
namespace Quadanor.Tests
{
    using Xunit;

    using Quadanor.Riddlord.UI.Panels;

    public class StringEventTests
    {
        [Fact]
        public void ListenersGetTheString()
        {
            // Starts null, so the assertion fails if the listener never runs.
            string received = null;
            var stringEvent = new StringEvent();
            stringEvent.AddListener(text => received = text);

            stringEvent.Invoke("Level 3");

            Assert.Equal("Level 3", received);
        }
    }
}

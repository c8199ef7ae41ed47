// Stand-in for the Kochava attribution SDK: events sent are kept in a list a test can read. No network.
using System.Collections.Generic;

namespace Kochava
{
    public enum EventType { Achievement, AddToCart, AddToWishList, CheckoutStart, LevelComplete, Purchase, Rating, RegistrationComplete, Search, TutorialComplete, View }

    public class Event
    {
        public EventType type { get; }
        public string name;
        public float price;
        public Event(EventType type) { this.type = type; }
    }

    public static class Tracker
    {
        public static readonly List<Event> Sent = new List<Event>();
        public static void SendEvent(Event e) => Sent.Add(e);
    }
}

// Stand-in for the push messaging service (its device token) and the device's local notifications.
using System;
using System.Collections.Generic;

namespace Sdk
{
    /// <summary>
    /// Hands out one device token and records local notification reservations, printing each reservation and cancel
    /// (there is no device to show them).
    /// </summary>
    public static class PushService
    {
        public class Reservation
        {
            public int Id;
            public string Message;
            public int Seconds;
            public string Subtitle;
            public string Title;
        }

        private static readonly List<Reservation> reservations = new List<Reservation>();

        public static string Token { get; private set; } = "";

        public static IReadOnlyList<Reservation> Reservations
        {
            get { return reservations; }
        }

        /// <summary>Issues the device token once.</summary>
        public static void FetchToken()
        {
            if (Token == "")
            {
                Token = "push-token-" + Guid.NewGuid().ToString("N");
            }
        }

        /// <summary>A reservation with the same id is replaced.</summary>
        public static void Reserve(int id, string message, int seconds, string subtitle, string title)
        {
            reservations.RemoveAll(r => r.Id == id);
            reservations.Add(new Reservation { Id = id, Message = message, Seconds = seconds, Subtitle = subtitle, Title = title });
            Console.WriteLine("[local push] reserved " + id + " in " + seconds + " s: " + message);
        }

        public static void Cancel(int id)
        {
            reservations.RemoveAll(r => r.Id == id);
            Console.WriteLine("[local push] cancelled " + id);
        }
    }
}

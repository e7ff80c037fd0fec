/*
 * A hypermedia link made of a relation name, a target address and an optional title. The Rel and
 * Href setters throw when given a null or empty value.
 */
using System;

namespace LanlaZa.Identity.Data.Dto.ApiDesign.Links
{
    public class Link
    {
        public string Title { get; set; }

        private string _rel;
        public string Rel
        {
            get => _rel;
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new Exception("The property Rel requrires a name to be valid");
                }
                _rel = value;
            }
        }

        private string _href;
        public string Href
        {
            get => _href;
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new Exception("The property Href requires a valid http address");
                }
                _href = value;
            }
        }

        /// <summary>
        /// The setters are not run here, so Rel and Href stay null until they are assigned.
        /// </summary>
        public Link()
        {
        }

        /// <summary>
        /// Assigns through the property setters, so an empty relation or href throws here.
        /// </summary>
        public Link(string relation, string href, string title = null)
        {
            Rel = relation;
            Href = href;
            Title = title;
        }

        /// <summary>
        /// Parses Href on every call. A relative Href makes the Uri constructor throw
        /// UriFormatException, and a null Href makes it throw ArgumentNullException.
        /// </summary>
        public Uri GetUri()
        {
            return new Uri(Href);
        }
    }
}

/*
 * Base for response objects that carry hypermedia links. AddLink, AddLinks and AddSelfLink all add
 * through AddLink, which throws on a null link and returns the resource so calls can be chained.
 */
using System;
using System.Collections.Generic;
using LanlaZa.Identity.Data.Dto.ApiDesign.Links;

namespace LanlaZa.Identity.Data.Dto.ApiDesign
{
    public class ApiResource
    {
        public List<Link> Links { get; set; }

        /// <summary>
        /// Links starts as an empty list, so links can be added without setup.
        /// </summary>
        public ApiResource()
        {
            Links = new List<Link>();
        }

        public void AddSelfLink(string url)
        {
            AddLink(new SelfLink(url));
        }

        public ApiResource AddLink(Link link)
        {
            if (link == null){ throw new Exception("Cannot add null Link to Api Resource");}
            Links.Add(link);
            return this;
        }

        public ApiResource AddLinks(params Link[] links)
        {
            // A null element throws partway through, and any links before it stay added.
            foreach (var link in links)
            {
                AddLink(link);
            }

            return this;
        }
    }
}

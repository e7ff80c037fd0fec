/*
 * Points to a case's 3D model, with its created and updated times.
 */
using System;

namespace LanlaZa.Communicate.MetaDataService.Dto
{
    public sealed class Model3D
    {
        public DateTime Created { get; set; }
        public DateTime Updated { get; set; }
        public Uri Href { get; set; }
    }
}

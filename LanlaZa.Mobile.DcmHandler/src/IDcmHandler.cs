using System.IO;
using System.Threading.Tasks;
using LanlaZa.Mobile.DataStructures.ThreeD;

namespace LanlaZa.Mobile.DcmHandler
{
    /// <summary>
    /// Reads a DCM/HPS model file into a facet model.
    /// </summary>
    public interface IDcmHandler
    {
        Task LoadModelFromStream(FacetModel model, Stream stream);
    }
}

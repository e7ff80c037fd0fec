/*
 * Adds a model resource to a case asynchronously from a temporary file path.
 */
using System.Threading.Tasks;
using LanlaZa.Mobile.DataStructures.Model;

namespace LanlaZa.Mobile.HttpHandling.Models
{
    public interface IModelCache
    {
        Task AddResource(string caseId, string tempFile, ModelInfo model);
    }
}

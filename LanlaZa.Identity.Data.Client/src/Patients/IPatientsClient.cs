using System;
using System.Threading;
using System.Threading.Tasks;

namespace LanlaZa.Identity.Data.Client.Patients
{
    /// <summary>
    /// Operations against the patient database, looked up by email or by id.
    /// </summary>
    public interface IPatientsClient
    {
        /// <summary>
        /// Checks if an email is registered in the patient database for a patient identity. 
        /// </summary>
        /// <param name="token">The token used for authentication.</param>
        /// <param name="email">The patient email to search for.</param>
        /// <param name="cancellationToken">A optional token used to cancel the ongoing operation.</param>
        Task<bool> ExistsAsync(string token, string email, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Gets the Id of the patient identity in the patient database based on an email. 
        /// </summary>
        /// <param name="token">The token used for authentication.</param>
        /// <param name="email">The patient email to search for.</param>
        /// <param name="cancellationToken">A optional token used to cancel the ongoing operation.</param>
        Task<Guid> GetIdByEmailAsync(string token, string email, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Gets the rmail of the patient identity in the patient database based on the id. 
        /// </summary>
        /// <param name="token">The token used for authentication.</param>
        /// <param name="id">The id of the patient to search for.</param>
        /// <param name="cancellationToken">A optional token used to cancel the ongoing operation.</param>
        Task<string> GetEmailByIdAsync(string token, Guid id, CancellationToken cancellationToken = default(CancellationToken));

    }
}

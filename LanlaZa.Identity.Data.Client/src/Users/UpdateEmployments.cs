/*
 * Body for UpdateAsync in EmploymentsClient, naming the user's default employment by its Guid.
 */
using System;

namespace LanlaZa.Identity.Data.Client.Users {
    public class UpdateEmployments {
        public Guid DefaultEmployment { get; set; }
    }
}

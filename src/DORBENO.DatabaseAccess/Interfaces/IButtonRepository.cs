using System.Collections.Generic;
using System.Threading.Tasks;
using DORBENO.Core.Models.Request;
using DORBENO.DatabaseAccess.FenvozoDataModels;

namespace DORBENO.DatabaseAccess.Interfaces
{
    /// <summary>
    /// Adds to the generic Atbutton repository one lookup that returns buttons together with their
    /// FORBID rights.
    /// </summary>
    public interface IButtonRepository : IIWSRepository<Atbutton>
    {
        /// <summary>
        /// Retrieves all buttons and their associated access rights (restrictions) for the specified user and context.
        /// <para>
        /// This method filters buttons based on the execution type (process, relatedProcess, sendWorkitem, or queue),
        /// and checks the [atright] table for FORBID rights that restrict access to each button.
        /// - Buttons are included if the user has no FORBID right for them.
        /// - Only the FORBID rights are returned in the collection of AC rights.
        /// </para>
        /// </summary>
        /// <param name="buttonRequest">Contains userName, process/queue ID, execution type, and WorkItemReferenceId.</param>
        /// <returns>
        /// A tuple containing:
        /// <list type="bullet">
        /// <item>
        ///   <description>A list of <see cref="Atbutton"/> entities filtered by user rights and execution type.</description>
        /// </item>
        /// <item>
        ///   <description>A list of <see cref="Atright"/> entities representing FORBID restrictions for the returned buttons.</description>
        /// </item>
        /// </list>
        /// </returns>
        Task<(List<Atbutton> buttons, List<Atright> acRights)> GetButtonsAndRights(ButtonRequest buttonRequest);
    }
}

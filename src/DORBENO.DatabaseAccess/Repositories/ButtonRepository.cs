/*
 * Loads the buttons of a queue that a user may see, together with the rights that go with them. It
 * reads the queue's buttons untracked in ButtonIndex order and asks IRightsRepository for the
 * user's rights on those buttons. It keeps only buttons that have a ViewButton right and returns
 * only the rights of the kept buttons.
 */
using DORBENO.Core.Enums;
using DORBENO.Core.Models.Request;
using DORBENO.DatabaseAccess.Interfaces;
using DORBENO.DatabaseAccess.FenvozoDataContext;
using DORBENO.DatabaseAccess.FenvozoDataModels;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.DatabaseAccess.Repositories;

public class ButtonRepository : FENVOZORepository<Atbutton>, IButtonRepository
{
    private readonly GalveVik2015Context _context;
    private readonly IRightsRepository _rightsRepository;

    public ButtonRepository(GalveVik2015Context context, IRightsRepository rightsRepository) : base(context)
    {
        _context = context;
        _rightsRepository = rightsRepository;
    }

    public async Task<(List<Atbutton> buttons, List<Atright> acRights)> GetButtonsAndRights(ButtonRequest buttonRequest)
    {
        var queueButtons = await _context.Atbuttons
            .AsNoTracking()
            .Where(button => button.QueueId == buttonRequest.QueueId)
            .OrderBy(button => button.ButtonIndex)
            .ToListAsync();

        // the user's button rights: ViewButton shows a button, ClickButton lets it be clicked
        var rights = await _rightsRepository.ListUserRelatedRights(buttonRequest.UserName, ObjectType.Button,
            [ATRightAllowRight.ViewButton, ATRightAllowRight.ClickButton],
            queueButtons.Select(button => button.ObjectId).ToArray());

        // For example, take buttons A, B and C with rights View A, Click A and Click B. Only A is
        // kept, still in index order, and the rights returned are View A and Click A. A click
        // right alone never makes a button visible.
        var buttons = queueButtons
            .Where(button => rights.Any(right => right.ObjectGuid == button.ObjectId && right.AllowRights == (int)ATRightAllowRight.ViewButton))
            .ToList();

        return (buttons, rights.Where(right => buttons.Any(button => button.ObjectId == right.ObjectGuid)).ToList());
    }
}

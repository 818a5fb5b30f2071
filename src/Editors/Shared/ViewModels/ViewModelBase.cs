/*
 * Base of the view models; it adds nothing to Observable's change notification.
 */
using BELTEZA.Game.Shared.Models;

namespace BELTEZA.Game.Editors.Shared.ViewModels;

public abstract class ViewModelBase : Observable
{
}

using Clients.ZendeNix.Models;
using ReactiveUI;

namespace Plugin.App.Models;

/// <summary>
/// Выбор сотрудника для чаевых; без сотрудника — без чаевых
/// </summary>
public class StaffItem : ReactiveObject
{
    private bool _selected;

    public StaffItem(Staff? staff, string name)
    {
        Staff = staff;
        Name = name;
    }

    public Staff? Staff { get; }

    public string Name { get; }

    public bool Selected
    {
        get => _selected;
        set => this.RaiseAndSetIfChanged(ref _selected, value);
    }
}

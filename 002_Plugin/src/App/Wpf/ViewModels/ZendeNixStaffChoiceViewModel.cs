/*
 * Staff choice for tips. LoadCommand fills Staff from the staff service. ContinueCommand returns
 * the selected members, or null for no tips. CloseCommand only signals that the cashier gave up;
 * the payment processor subscribes to these last two.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using Clients.ZendeNix.Models;
using Clients.ZendeNix.StaffClient;
using Newtonsoft.Json;
using Plugin.App.Models;
using ReactiveUI;

namespace Plugin.App.Wpf.ViewModels;

/// <summary>
/// Выбор сотрудника, которому гость оставит чаевые
/// </summary>
public class ZendeNixStaffChoiceViewModel : ReactiveObject
{
    public ZendeNixStaffChoiceViewModel(IStaffClient staffClient)
    {
        LoadCommand = ReactiveCommand.CreateFromTask(async () =>
        {
            var response = await Task.Run(staffClient.GetStaff);
            // A failed response, or a body that deserializes to null, leaves the list empty.
            // Clearing first keeps repeated loads from adding duplicates.
            var staff = response.IsSuccessful ? JsonConvert.DeserializeObject<List<Staff>>(response.Content!) : null;
            Staff.Clear();
            foreach (var member in staff ?? new List<Staff>())
                Staff.Add(new StaffItem(member, member.Name));
        });

        // Items in Staff always carry a member, so the null-forgiving access holds. An empty
        // selection becomes null, meaning no tips.
        ContinueCommand = ReactiveCommand.Create(() =>
            Staff.Where(item => item.Selected).Select(item => item.Staff!).ToList() is { Count: > 0 } chosen ? chosen : null);

        CloseCommand = ReactiveCommand.Create(() => { });
    }

    public ReactiveCommand<Unit, Unit> LoadCommand { get; }

    /// <summary>
    /// The chosen staff, or null for no tips.
    /// </summary>
    public ReactiveCommand<Unit, List<Staff>?> ContinueCommand { get; }

    /// <summary>
    /// Gives up the payment.
    /// </summary>
    public ReactiveCommand<Unit, Unit> CloseCommand { get; }

    /// <summary>
    /// This item is kept outside Staff, so ContinueCommand never reads its selection.
    /// </summary>
    public StaffItem WithoutTipsModel { get; } = new StaffItem(null, "Без чаевых") { Selected = true };

    public ObservableCollection<StaffItem> Staff { get; } = new ObservableCollection<StaffItem>();
}

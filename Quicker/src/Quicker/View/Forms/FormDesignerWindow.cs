using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Quicker.Domain.Actions.X.Storage;
using Quicker.Domain.Forms;
using Quicker.View.X;

namespace Quicker.View.Forms
{
    /// <summary>
    /// Edits a form: its title and its fields (the variable each fills, label, default value).
    /// ResultForm holds the edited form once the dialog returns true; the given form is not
    /// changed.
    /// </summary>
    public class FormDesignerWindow : Window
    {
        private readonly TextBox _title = new TextBox { Margin = new Thickness(0, 2, 0, 8) };
        private readonly ObservableCollection<FormField> _fields;

        public FormDesignerWindow(ObservableCollection<ActionVariable> variables, Form form)
        {
            Title = "编辑表单";
            Width = 560;
            Height = 400;
            _title.Text = form?.Title ?? "";
            _fields = new ObservableCollection<FormField>((form?.Fields ?? Enumerable.Empty<FormField>())
                .Select(f => new FormField { VarKey = f.VarKey, Label = f.Label, DefaultValue = f.DefaultValue }));
            var grid = new DataGrid { ItemsSource = _fields, AutoGenerateColumns = false, CanUserAddRows = true };
            grid.Columns.Add(new DataGridComboBoxColumn
            {
                Header = "变量",
                ItemsSource = variables.Select(v => v.Key).ToList(),
                SelectedItemBinding = new Binding(nameof(FormField.VarKey))
            });
            grid.Columns.Add(new DataGridTextColumn { Header = "标签", Binding = new Binding(nameof(FormField.Label)) });
            grid.Columns.Add(new DataGridTextColumn { Header = "默认值", Binding = new Binding(nameof(FormField.DefaultValue)) });
            var body = new DockPanel();
            var title = new StackPanel();
            title.Children.Add(new TextBlock { Text = "标题" });
            title.Children.Add(_title);
            DockPanel.SetDock(title, Dock.Top);
            body.Children.Add(title);
            body.Children.Add(grid);
            XActionUiHelper.SetDialogContent(this, body, () =>
            {
                grid.CommitEdit(DataGridEditingUnit.Row, true);
                ResultForm = new Form { Title = _title.Text, Fields = _fields.ToList() };
                return true;
            });
        }

        public Form ResultForm { get; private set; }
    }
}

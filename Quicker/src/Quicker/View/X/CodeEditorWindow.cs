using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using ICSharpCode.AvalonEdit;
using Quicker.Domain.Actions.X.Storage;
using Quicker.Utilities.Ext;

namespace Quicker.View.X
{
    /// <summary>
    /// A larger editor for a parameter's text, with the action's variables to insert (double
    /// click). Text holds the edited text; it counts only when the dialog returns true.
    /// </summary>
    public class CodeEditorWindow : Window
    {
        private readonly TextEditor _editor = new TextEditor { WordWrap = true };

        public CodeEditorWindow(ObservableCollection<ActionVariable> variables)
        {
            Title = "编辑内容";
            Width = 720;
            Height = 480;
            var vars = new ListBox { ItemsSource = variables, DisplayMemberPath = nameof(ActionVariable.Key), Width = 160, ToolTip = "双击插入变量" };
            vars.MouseDoubleClick += (s, e) =>
            {
                if (vars.SelectedItem is ActionVariable v) _editor.InsertOrReplace("{" + v.Key + "}");
            };
            var body = new DockPanel();
            DockPanel.SetDock(vars, Dock.Right);
            body.Children.Add(vars);
            body.Children.Add(new Border { Child = _editor, BorderBrush = SystemColors.ActiveBorderBrush, BorderThickness = new Thickness(1) });
            XActionUiHelper.SetDialogContent(this, body);
            Loaded += (s, e) => _editor.TextArea.Focus();
        }

        public string Text
        {
            get => _editor.Text;
            set => _editor.Text = value;
        }
    }
}

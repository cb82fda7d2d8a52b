/*
 * A WPF control that edits one input parameter of an action step. The constructor chooses one of
 * four editor panels from the parameter's type and variable mode, builds the variable dropdown,
 * and then loads the stored value. Panel visibility is the shared state that links the two
 * directions: SetParamValue writes only into visible panels, and GetParamValue reads from the
 * first visible one. The text panel also gets syntax highlighting, completion that opens on "{", a
 * menu that inserts variables, and round trips through a built-in editor or an external editor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.CodeCompletion;
using Newtonsoft.Json;
using Quicker.Domain.Actions.X;
using Quicker.Domain.Actions.X.StepRunners;
using Quicker.Domain.Actions.X.Storage;
using Quicker.Domain.Actions.X.Variables;
using Quicker.Domain.Entities;
using Quicker.Domain.Forms;
using Quicker.Properties;
using Quicker.Utilities;
using Quicker.Utilities.Ext;
using Quicker.View.Controls;
using Quicker.View.Forms;
using AppHelper = Quicker.Utilities.AppHelper;

namespace Quicker.View.X.Nodes
{
    /// <summary>
    ///     InputParamEditor.xaml 的交互逻辑
    /// </summary>
    public partial class InputParamEditor : UserControl
    {
        /// <summary>
        /// The action's variable list. It feeds the insert-variable menu, the completion list, the
        /// dropdown filter, and the dialogs for creating variables, editing code and designing
        /// forms.
        /// </summary>
        private readonly ObservableCollection<ActionVariable> _variables;
        private readonly StepInParamDef _paramDef;
        private readonly ActionStepParam _param;

        /// <summary>
        /// Items for CbVariables. Index 0 is a placeholder whose null Key means "fixed value", and
        /// index 1 is the "create new" entry. Assignable variables follow, then the two
        /// pseudo-variables. New variables are inserted at 2 so they sit directly after those two
        /// fixed entries.
        /// </summary>
        private readonly ObservableCollection<ActionVariable> UseableVariables = new ObservableCollection<ActionVariable>();


        /// <summary>
        ///     变量改变
        /// </summary>
        public event EventHandler ValueChanged;

        /// <summary>
        /// All four panels are collapsed first and exactly one is then shown. SetParamValue runs
        /// last because it depends on both panel visibility and UseableVariables.
        /// </summary>
        public InputParamEditor(ObservableCollection<ActionVariable> variables, StepInParamDef paramDef,
            ActionStepParam param)
        {
            _variables = variables;
            _paramDef = paramDef;
            _param = param;
            InitializeComponent();
            PnlBooleanChk.Visibility = Visibility.Collapsed;
            PnlTextEditor.Visibility = Visibility.Collapsed;
            PnlEnumEditor.Visibility = Visibility.Collapsed;
            PnlFormEditor.Visibility = Visibility.Collapsed;
            switch (paramDef.Type)
            {
                case VarType.Boolean:
                    // A checkbox is used only in pure Input mode. A Boolean parameter that can
                    // take a variable falls through to the text editor instead.
                    if (paramDef.VariableMode == ParamVariableMode.Input)
                    {
                        //当类型为布尔型，且不支持用变量时，用CheckBox表示
                        PnlBooleanChk.Visibility = Visibility.Visible;
                        ChkBoolean.Content = paramDef.Name;
                        PnlTextEditor.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        PnlBooleanChk.Visibility = Visibility.Collapsed;
                        PnlTextEditor.Visibility = Visibility.Visible;
                    }
                    break;
                case VarType.Enum:
                    PnlEnumEditor.Visibility = Visibility.Visible;
                    // With AllowInput the combo box becomes editable and is widened, so
                    // GetParamValue can fall back to the typed text.
                    CbEnum.IsEditable = _paramDef.AllowInput;
                    if (CbEnum.IsEditable) CbEnum.Width = 400;
                    break;
                case VarType.Form:
                    PnlFormEditor.Visibility = Visibility.Visible;
                    break;
                default:
                    PnlTextEditor.Visibility = Visibility.Visible;
                    break;
            }


            // This setup runs only for the text panel, that is, non-Input Booleans and the default
            // types. Enum, Form and checkbox editors get no highlighting, completion or extra menu
            // items.
            if (PnlTextEditor.Visibility == Visibility.Visible)
            {
                // In multi-line mode only the action buttons are rearranged. Single-line mode
                // fixes the height at 23, turns off wrapping, swallows Enter and flattens
                // multi-line pastes.
                if (_paramDef.IsMultiLine)
                {
                    PnlEditorActions.Orientation = Orientation.Vertical;
                    PnlEditorActions.VerticalAlignment = VerticalAlignment.Bottom;
                }
                else
                {
                    TxtEditor.Height = 23;
                    TxtEditor.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                    TxtEditor.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    TxtEditor.WordWrap = false;
                    TxtEditor.PreviewKeyDown += TextAreaOnPreviewKeyDownForSingleLineMode;
                    CommandBinding pasteCommandBinding = new CommandBinding(ApplicationCommands.Paste);
                    pasteCommandBinding.PreviewCanExecute += pasteCommandBinding_PreviewCanExecute;
                    TxtEditor.CommandBindings.Add(pasteCommandBinding);
                }
                // The highlighting definition is a string resource, so it is turned into UTF-16
                // bytes to match Encoding.Unicode before the XmlReader parses it. Each control
                // instance loads its own copy.
                XmlReader reader =
                    XmlReader.Create(
                        new MemoryStream(Encoding.Unicode.GetBytes(Quicker.Properties.Resources.HighlightXshd)));
                TxtEditor.SyntaxHighlighting =
                    ICSharpCode.AvalonEdit.Highlighting.Xshd.HighlightingLoader.Load(reader,
                        ICSharpCode.AvalonEdit.Highlighting.HighlightingManager.Instance);

                // TextEntered opens completion when "{" is typed, and TextEntering commits a
                // suggestion on punctuation. They work together through the completionWindow
                // field.
                TxtEditor.TextArea.TextEntered += TextAreaOnTextEntered;
                TxtEditor.TextArea.TextEntering += TextAreaOnTextEntering;
                //添加快捷菜单

                MenuItem menuEditInEditor = new MenuItem() { Header = "在内置编辑器中打开" };

                menuEditInEditor.Click += MenuEditInEditor_OnClick;
                // Insert at 0, AddMenuItem at 1 and Insert at 2 give the order: built-in editor,
                // external editor, insert variable, followed by the menu's existing items.
                TextExtMenu.Menu.Items.Insert(0, menuEditInEditor);


                AppHelper.AddMenuItem(TextExtMenu.Menu.Items, "在外部编辑器中编辑", "使用第三方编辑器编辑内容", null,
                    MenuItemEditInExternEditor_OnClick, 1);
                //添加插入变量菜单
                MenuItem menuInsertVar = new MenuItem()
                {
                    Header = "插入变量",
                    Icon = new Image() { Source = AppHelper.GetResourceImage("/Assets/var.png"), Width = 16, Height = 16 }
                };
                // The header doubles underscores because WPF menu headers treat a single "_" as an
                // access-key marker. A key such as my_var therefore shows as my_var rather than
                // myvar.
                foreach (ActionVariable variable in variables)
                {
                    MenuItem menuItem = new MenuItem()
                    {
                        Header = variable.Key.Replace("_", "__") ?? "",
                        Tag = variable,
                        ToolTip = variable.Desc
                    };
                    menuItem.Icon = new Image() { Source = AppHelper.GetVarTypeIcon(variable.Type) };

                    menuItem.Click += MenuItemAddVar_OnClick;
                    menuInsertVar.Items.Add(menuItem);
                }

                // The two pseudo-variables go through the same click handler, so choosing one
                // inserts "{[cliptext]}" or "{quicker_in_param}".
                MenuItem menuItemText = new MenuItem()
                {
                    Header = "*剪贴板文本*",
                    Tag = new ActionVariable()
                    {
                        Key = "[cliptext]",
                        Desc = "剪贴板文本",
                        Type = VarType.Text
                    }
                };
                menuItemText.Click += MenuItemAddVar_OnClick;
                menuInsertVar.Items.Add(menuItemText);


                MenuItem menuItemCmdParam = new MenuItem()
                {
                    Header = "*动作参数*",
                    Tag = new ActionVariable()
                    {
                        Key = "quicker_in_param",
                        Desc = "动作参数，在子程序下不可用",
                        Type = VarType.Text
                    }
                };
                menuItemCmdParam.Click += MenuItemAddVar_OnClick;
                menuInsertVar.Items.Add(menuItemCmdParam);

                // The insert-variable submenu is placed at index 2, after the two editor entries
                // added above.
                TextExtMenu.Menu.Items.Insert(2, menuInsertVar);
            }


            // The dropdown is filled only for UseVar and Both. In Input mode CbVariables gets no
            // ItemsSource, and UpdateUi collapses it.
            if (paramDef.VariableMode == ParamVariableMode.UseVar || paramDef.VariableMode == ParamVariableMode.Both)
            {
                UseableVariables.Add(new ActionVariable()
                {
                    Key = null,
                    Type = VarType.NA,
                    Desc = "--固定值或使用插值、表达式--"
                });
                foreach (ActionVariable actionVariable in variables)
                {
                    // Only variables whose type VariableHelper accepts for the parameter's type
                    // are offered, so the list can be shorter than the menu built above.
                    if (VariableHelper.IsAssignable(actionVariable.Type, paramDef.Type))
                    {
                        UseableVariables.Add(actionVariable);
                    }
                }

                // Both pseudo-variables are text, so they are offered only when text is assignable
                // to the parameter type.
                if (VariableHelper.IsAssignable(VarType.Text, paramDef.Type))
                {
                    UseableVariables.Add(new ActionVariable()
                    {
                        Key = "[cliptext]",
                        Type = VarType.Text,
                        Desc = "*剪贴板文本*"
                    });
                    UseableVariables.Add(new ActionVariable()
                    {
                        Key = "quicker_in_param",
                        Type = VarType.Text,
                        Desc = "*动作命令参数*"
                    });
                }



                ActionVariable createNewVariable = new ActionVariable()
                {
                    Key = null,
                    Type = VarType.CreateVar,
                    Desc = "创建新变量..."
                };
                // The entry is inserted only after the list is built, so it lands at index 1 right
                // after the placeholder, however many variables were added.
                UseableVariables.Insert(1, createNewVariable);

                CbVariables.ItemsSource = UseableVariables;

                if (_paramDef.VariableMode == ParamVariableMode.UseVar || _paramDef.VariableMode == ParamVariableMode.Both)
                {
                    // FirstOrDefault on an empty key picks the placeholder at index 0, not the
                    // "create new" entry at index 1, even though both have null keys.
                    if (_param == null || string.IsNullOrEmpty(_param.VarKey))
                    {
                        CbVariables.SelectedItem = UseableVariables.FirstOrDefault(x => string.IsNullOrEmpty(x.Key));
                    }
                }
            }

            // If there are no selection items, the enum combo keeps no ItemsSource.
            if (paramDef.SelectionItems != null && paramDef.SelectionItems.Count > 0)
            {
                CbEnum.ItemsSource = paramDef.SelectionItems;
            }



            SetParamValue(param);

            // Unloading disposes any watcher left from an external edit.
            Unloaded += OnUnloaded;
        }

        /// <summary>
        /// This stops watching the temporary file, so saves made after the control leaves the tree
        /// no longer write into this editor.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            _fileSystemWatcher?.Dispose();
            _fileSystemWatcher = null;
        }

        /// <summary>
        /// FileShare.ReadWrite lets the file be read while the external editor still holds it open
        /// for writing. A sharing conflict surfaces as an IOException, which the watcher callback
        /// ignores.
        /// </summary>
        private string ReadTextFile(string filePath)
        {
            using (FileStream fs = new FileStream(filePath, FileMode.Open,
                FileAccess.Read, FileShare.ReadWrite))
            {
                using (StreamReader sr = new StreamReader(fs))
                {
                    return sr.ReadToEnd();
                }
            }
        }

        /// <summary>
        ///     处理编辑器单行模式时的按键问题
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextAreaOnPreviewKeyDownForSingleLineMode(object sender, KeyEventArgs e)
        {
            // While the completion popup is open, keys are left alone so Enter and Tab reach the
            // completion list.
            if (completionWindow != null) return;
            // Swallowing Enter keeps single-line mode to a single line.
            if (e.Key == Key.Return)
            {
                e.Handled = true;
            }
            else if (e.Key == Key.Tab)
            {
                // Tab is consumed so no tab character is inserted. Shift+Tab moves focus back from
                // the editor, and plain Tab moves it forward from the text area.
                e.Handled = true;
                if ((e.KeyboardDevice.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    if (sender is TextEditor editor)
                    {
                        editor.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    }
                }
                else
                {
                    if (!(sender is TextEditor editor)) return;
                    editor.TextArea?.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
            }
        }

        /// <summary>
        /// Runs before the Paste command decides whether it can execute. If the clipboard text
        /// holds line breaks, it blocks that paste, writes a flattened copy back to the clipboard
        /// and pastes again. For example, "a\nb" is normalised to "a\r\nb" and becomes "a b". The
        /// second paste passes this check because the text no longer holds a newline. Single-line
        /// text leaves the event untouched.
        /// </summary>
        private void pasteCommandBinding_PreviewCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                string paste = Clipboard.GetText();
                paste = ICSharpCode.AvalonEdit.Document.TextUtilities.NormalizeNewLines(paste, Environment.NewLine);
                if (paste.Contains(Environment.NewLine))
                {
                    e.Handled = true;
                    paste = paste.Replace(Environment.NewLine, " ");
                    e.CanExecute = false;
                    Clipboard.SetText(paste);
                    TxtEditor.Paste();
                }
            }
            catch (Exception exception)
            {
                // Clipboard access can throw, for example when another process holds the
                // clipboard. Such failures are reported as a warning rather than propagated.
                AppHelper.ShowWarning("粘贴失败了。" + exception.GetMessageWithInner());
            }
        }


        /// <summary>
        ///     输入非字母或数字的字符时，提交当前选中的补全项
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextAreaOnTextEntering(object sender, TextCompositionEventArgs e)
        {
            // This only acts while the completion popup is open.
            if (string.IsNullOrEmpty(e.Text) || completionWindow == null)
            {
                return;
            }

            // A non-alphanumeric character such as "}" or a space commits the selected suggestion.
            // Letters and digits keep filtering the list.
            if (!char.IsLetterOrDigit(e.Text[0]))
            {
                completionWindow.CompletionList.RequestInsertion(e);
            }
        }

        private void TextAreaOnTextEntered(object sender, TextCompositionEventArgs e)
        {
            // Each "{" opens a new popup listing every action variable plus the two
            // pseudo-variables. AvalonEditExt.GetMatchQuality ranks the entries as typing
            // continues.
            if (e.Text == "{")
            {
                // Open code completion after the user has typed an opening brace:
                completionWindow = new CompletionWindow(TxtEditor.TextArea);
                completionWindow.CustomGetMatchQualityFunc = AvalonEditExt.GetMatchQuality;

                // provide AvalonEdit with the data:
                IList<ICompletionData> data = completionWindow.CompletionList.CompletionData;
                foreach (ActionVariable variable in _variables)
                {
                    data.Add(new VariableCompletionData(variable.Key, variable.Desc));
                }

                data.Add(new VariableCompletionData("quicker_in_param", "*动作命令行参数*"));
                data.Add(new VariableCompletionData("[cliptext]", "*剪贴板文本*"));


                completionWindow.Show();
                // Clearing the field on close is what tells the key and text-entering handlers
                // that no popup is open.
                completionWindow.Closed += delegate { completionWindow = null; };
            }
        }

        /// <summary>
        /// Inserts "{key}" through InsertOrReplace, then prefixes "$$" unless the text already
        /// starts with "$$" or "$=". For example, "Hi " with the variable name inserted at the end
        /// becomes "Hi {name}" and then "$$Hi {name}".
        /// </summary>
        private void MenuItemAddVar_OnClick(object sender, RoutedEventArgs e)
        {
            ActionVariable variable = ((MenuItem)sender).Tag as ActionVariable;
            string toInsert = "{" + variable.Key + "}";
            TxtEditor.InsertOrReplace(toInsert);
            //文本不以 $$ 或 $= 开头时，在最前边插入 $$
            if (TxtEditor.Text.StartsWith("$$", StringComparison.Ordinal))
            {
                return;
            }

            if (!TxtEditor.Text.StartsWith("$=", StringComparison.Ordinal))
            {
                TxtEditor.Document.Insert(0, "$$");
            }
        }

        /// <summary>
        /// In UseVar mode the value editor is always hidden. In Both mode it is shown only while
        /// the selected entry is missing or has an empty key, such as the placeholder.
        /// </summary>
        private void UpdateUi()
        {
            if (_paramDef.VariableMode == ParamVariableMode.UseVar || _paramDef.VariableMode == ParamVariableMode.Both)
            {
                CbVariables.Visibility = Visibility.Visible;
            }
            else
            {
                CbVariables.Visibility = Visibility.Collapsed;
            }

            if (_paramDef.VariableMode == ParamVariableMode.Input)
            {
                PnlValueEditor.Visibility = Visibility.Visible;
            }
            else if (_paramDef.VariableMode == ParamVariableMode.Both
                     && (CbVariables.SelectedItem == null
                         || string.IsNullOrEmpty((CbVariables.SelectedItem as ActionVariable).Key)))
            {
                PnlValueEditor.Visibility = Visibility.Visible;
            }
            else
            {
                PnlValueEditor.Visibility = Visibility.Collapsed;
            }
        }

        private void CbVariables_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection is forced back to the placeholder. That raises this handler
            // again, which then runs UpdateUi.
            if (CbVariables.SelectedIndex < 0)
            {
                CbVariables.SelectedIndex = 0;
                return;
            }

            ActionVariable variable = CbVariables.SelectedItem as ActionVariable;
            if (variable == null)
            {
                return;
            }

            // The "create new" entry is never kept selected. On success the new variable is
            // inserted at 2 and selected; on cancel the placeholder is selected. Either choice
            // re-enters this handler, and that second pass calls UpdateUi.
            if (variable.Type == VarType.CreateVar)
            {
                //创建新变量
                ActionVariable newVariable = XActionUiHelper.CreateVariable(Window.GetWindow(this),
                    _variables, _paramDef.Type, name: _paramDef.Key, desc: _paramDef.Name);

                if (newVariable != null)
                {
                    UseableVariables.Insert(2, newVariable);
                    CbVariables.SelectedItem = newVariable;
                    return;
                }

                CbVariables.SelectedIndex = 0;
                return;
            }

            UpdateUi();
        }

        /// <summary>
        /// Builds a fresh ActionStepParam instead of updating the one passed to the constructor.
        /// VarKey is read only while the dropdown is visible, and the placeholder yields null.
        /// Value stays null whenever the value editor is hidden, as in Both mode with a real
        /// variable selected.
        /// </summary>
        public ActionStepParam GetParamValue()
        {
            ActionStepParam param = new ActionStepParam();
            param.VarKey = CbVariables.Visibility == Visibility.Visible
                ? (CbVariables.SelectedItem as ActionVariable)?.Key
                : null;
            param.Value = null;
            if (PnlValueEditor.Visibility == Visibility.Visible)
            {
                if (PnlTextEditor.Visibility == Visibility.Visible)
                {
                    param.Value = GetTextValue();
                }
                else if (PnlBooleanChk.Visibility == Visibility.Visible)
                {
                    // The checkbox stores "1" or "0". SetParamValue reads these back through
                    // VariableHelper.ConvertToType, since only "true" and "false" are matched
                    // directly.
                    param.Value = ChkBoolean.IsChecked == true ? "1" : "0";
                }
                else if (PnlEnumEditor.Visibility == Visibility.Visible)
                {
                    // A matched item gives its Value. Otherwise the typed text is used when input
                    // is allowed, or an empty string when it is not.
                    param.Value = (CbEnum.SelectedItem as SelectionItem)?.Value ??
                                  (_paramDef.AllowInput ? CbEnum.Text : "");
                }
                else if (PnlFormEditor.Visibility == Visibility.Visible)
                {
                    // The form panel keeps its serialized form JSON in LblFormInfo.Tag, not in
                    // visible text.
                    param.Value = LblFormInfo.Tag as string;
                }

            }

            return param;
        }







        /// <summary>
        ///     给控件设置参数的值
        /// </summary>
        /// <param name="param"></param>
        public void SetParamValue(ActionStepParam param)
        {
            // With no stored parameter, a non-null default is converted to a string and fed back
            // through this method as a plain value. With no default, only UpdateUi runs.
            if (param == null)
            {
                if (_paramDef.DefaultValue != null)
                {
                    //设置默认值
                    SetParamValue(new ActionStepParam() { Value = GetDefaultValueString(_paramDef.DefaultValue) });
                }
            }
            else if (!string.IsNullOrEmpty(param.VarKey))
            {
                // A stored variable key takes priority over any Value. A key with no entry in the
                // list selects nothing.
                CbVariables.SelectedItem = UseableVariables.FirstOrDefault(x => x.Key == param.VarKey);
            }
            else
            {
                //设置文本
                if (PnlTextEditor.Visibility == Visibility.Visible)
                {
                    // An empty stored value leaves the editor's current text as it is.
                    if (!string.IsNullOrEmpty(param.Value))
                        SetTextValue(param.Value);
                }

                if (PnlBooleanChk.Visibility == Visibility.Visible)
                {
                    if (string.IsNullOrEmpty(param.Value))
                    {
                        ChkBoolean.IsChecked = false;
                    }
                    else
                    {
                        try
                        {
                            bool b = false;
                            // "true" and "false" are matched case-insensitively. Anything else,
                            // such as "1", goes through VariableHelper.ConvertToType and
                            // Convert.ToBoolean. A conversion error unchecks the box and shows a
                            // warning.
                            if (string.Equals(param.Value, "true", StringComparison.OrdinalIgnoreCase))
                                b = true;
                            else if (string.Equals(param.Value, "false", StringComparison.OrdinalIgnoreCase))
                                b = false;
                            else
                                b = Convert.ToBoolean(VariableHelper.ConvertToType(VarType.Boolean, param.Value),
                                    CultureInfo.InvariantCulture);

                            ChkBoolean.IsChecked = b;
                        }
                        catch (Exception e)
                        {
                            ChkBoolean.IsChecked = false;
                            AppHelper.ShowWarning($"把{param.Value}转换为布尔类型出错：{e.Message}");
                        }
                    }
                }

                //修正枚举的值
                if (PnlEnumEditor.Visibility == Visibility.Visible && !string.IsNullOrEmpty(param.Value))
                {
                    // The enum match ignores case. An unmatched value is shown as typed text only
                    // when AllowInput is set; otherwise the combo keeps its previous selection.
                    SelectionItem matchedItem = _paramDef.SelectionItems.FirstOrDefault(x=>string.Equals(x.Value,param.Value,StringComparison.OrdinalIgnoreCase));
                    if (matchedItem != null)
                    {
                        CbEnum.SelectedItem = matchedItem;
                    }
                    else if (_paramDef.AllowInput)
                    {
                        CbEnum.Text = param.Value;
                    }
                }

                if (PnlFormEditor.Visibility == Visibility.Visible && !string.IsNullOrEmpty(param.Value))
                {
                    // The JSON is stored as is, and BtnEditForm_OnClick deserializes it when the
                    // designer opens.
                    LblFormInfo.Tag = param.Value;
                }
            }

            UpdateUi();
        }

        /// <summary>
        /// Bools are lowercased, so true becomes "true" rather than "True". Other values use the
        /// invariant culture, so 1.5 becomes "1.5" under any locale.
        /// </summary>
        private static string GetDefaultValueString(object defaultValue)
        {
            if (defaultValue == null)
            {
                return string.Empty;
            }

            if (defaultValue is bool)
            {
                return defaultValue.ToString().ToLower(CultureInfo.InvariantCulture);
            }

            return Convert.ToString(defaultValue, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Among the handlers shown, only the enum combo raises ValueChanged. Typed enum text and
        /// edits in the other panels are not reported through it.
        /// </summary>
        private void CbEnum_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ValueChanged == null)
                return;
            ValueChanged(this, new ValueChangedEventArgs()
            {
                NewValue = (CbEnum.SelectedItem as SelectionItem)?.Value
            });
        }



        /// <summary>
        /// The app picker's selected file path is inserted through SetTextValue, the same route as
        /// values from TextExtMenu.
        /// </summary>
        private void BtnSelectApp_OnClick(object sender, RoutedEventArgs e)
        {
            AppSelectorWindow window = new AppSelectorWindow(true);
            window.Owner = Window.GetWindow(this);
            if (window.ShowDialog() == true)
            {
                SetTextValue(window.SelectedFile.FullPath);
            }
        }

        /// <summary>
        /// SetTextValue goes through InsertOrReplace, whereas reloading from the external editor
        /// assigns Text directly.
        /// </summary>
        public void SetTextValue(string value)
        {
            TxtEditor.InsertOrReplace(value);
        }

        public string GetTextValue()
        {
            return TxtEditor.Text;
        }





        private void MenuEditInEditor_OnClick(object sender, RoutedEventArgs e)
        {
            EditInCodeEditor();
        }

        private void BtnEditInCode_OnClick(object sender, RoutedEventArgs e)
        {
            EditInCodeEditor();
        }

        /// <summary>
        /// Non-null only while a completion popup is open. The Closed handler resets it.
        /// </summary>
        private CompletionWindow completionWindow;

        /// <summary>
        /// The modal editor is seeded with the current text. Selecting everything before
        /// InsertOrReplace makes the result replace the whole content. A cancelled dialog leaves
        /// the text unchanged.
        /// </summary>
        private void EditInCodeEditor()
        {
            CodeEditorWindow wnd = new CodeEditorWindow(_variables);
            wnd.Text = GetTextValue();
            wnd.Owner = Window.GetWindow(this);
            if (wnd.ShowDialog() != true) return;
            //选择所有文本
            TxtEditor.SelectAll();

            TxtEditor.InsertOrReplace(wnd.Text);
        }

        private void BtnEditForm_OnClick(object sender, RoutedEventArgs e)
        {
            var json = LblFormInfo.Tag as string;
            // An empty Tag opens the designer with a null form. The result is written back only
            // when the dialog returns true.
            Form form = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<Form>(json);

            var designer = new FormDesignerWindow(_variables, form)
            { Owner = Window.GetWindow(this) };
            var r = designer.ShowDialog();
            if (r == true)
            {
                LblFormInfo.Tag = JsonConvert.SerializeObject(designer.ResultForm);
            }
        }

        private void SetCrossCursor()
        {
            // OverrideCursor applies to the whole application until RestoreCursor sets it back to
            // null.
            Mouse.OverrideCursor = Cursors.Cross;
        }

        private void RestoreCursor()
        {
            Mouse.OverrideCursor = null;
        }

        private void TextExtMenu_OnValueSelected(object sender, TextSelectedEventArgs e)
        {
            SetTextValue(e.Value);
        }

        private void MenuItemEditInExternEditor_OnClick(object sender, RoutedEventArgs e)
        {
            EditInExternalEditor();
        }




        /// <summary>
        /// At most one external edit is watched per control. Each new edit disposes the previous
        /// watcher, and unloading disposes the current one.
        /// </summary>
        private FileSystemWatcher _fileSystemWatcher;

        /// <summary>
        ///     把文本写入临时文件并用关联的编辑器打开，文件保存后读回编辑框
        /// </summary>
        private void EditInExternalEditor()
        {
            // A GUID in "N" format gives each edit its own file in the temp folder. The text is
            // written as UTF-8 so ReadTextFile can decode it.
            string file = Path.Combine(Path.GetTempPath(), "quicker_param_" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(file, GetTextValue(), Encoding.UTF8);
            _fileSystemWatcher?.Dispose();
            // The filter is the exact file name, so only this file's events are raised.
            _fileSystemWatcher = new FileSystemWatcher(Path.GetDirectoryName(file), Path.GetFileName(file));
            // Editors that save through a new file and a rename raise Created or Renamed instead of Changed.
            FileSystemEventHandler onSaved = (s, e) => Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    TxtEditor.Text = ReadTextFile(file);
                }
                catch (IOException)
                {
                    // Still being written: the next event reads it.
                }
            }));
            _fileSystemWatcher.Changed += onSaved;
            _fileSystemWatcher.Created += onSaved;
            // Renamed uses RenamedEventHandler, so a lambda adapts it to onSaved. RenamedEventArgs
            // derives from FileSystemEventArgs, which makes that call valid.
            _fileSystemWatcher.Renamed += (s, e) => onSaved(s, e);
            // Watching starts before the file is opened, so an early save is not missed.
            _fileSystemWatcher.EnableRaisingEvents = true;
            AppHelper.TryOpenUrlOrFile(file);
        }


    }
}

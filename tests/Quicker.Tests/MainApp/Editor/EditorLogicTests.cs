using System;
using Quicker.Domain.Actions.X;
using Quicker.Domain.Actions.X.Variables;
using Quicker.Utilities.Ext;
using Xunit;

namespace Quicker.Tests.MainApp.Editor
{
    public class EditorLogicTests
    {
        [Fact]
        public void IsAssignable_SameTypeAnyToTextTextToEnum_NotMarkersOrOtherMixes()
        {
            Assert.True(VariableHelper.IsAssignable(VarType.Boolean, VarType.Boolean));
            Assert.True(VariableHelper.IsAssignable(VarType.Form, VarType.Text));
            Assert.True(VariableHelper.IsAssignable(VarType.Text, VarType.Enum));
            Assert.False(VariableHelper.IsAssignable(VarType.Text, VarType.Boolean));
            Assert.False(VariableHelper.IsAssignable(VarType.Enum, VarType.Boolean));
            // NA and CreateVar are markers, never assignable, not even to themselves.
            Assert.False(VariableHelper.IsAssignable(VarType.NA, VarType.Text));
            Assert.False(VariableHelper.IsAssignable(VarType.CreateVar, VarType.CreateVar));
        }

        [Fact]
        public void ConvertToType_ReadsBooleanWordsAndKeepsTexts_RejectsOthers()
        {
            // Boolean words are trimmed and read case-insensitively; "2" and null throw rather
            // than giving false.
            Assert.Equal(true, VariableHelper.ConvertToType(VarType.Boolean, " YES "));
            Assert.Equal(false, VariableHelper.ConvertToType(VarType.Boolean, "0"));
            // Enum values are kept verbatim, braces included.
            Assert.Equal("a{b}", VariableHelper.ConvertToType(VarType.Enum, "a{b}"));
            Assert.Throws<FormatException>(() => VariableHelper.ConvertToType(VarType.Boolean, "2"));
            Assert.Throws<FormatException>(() => VariableHelper.ConvertToType(VarType.Boolean, null));
            Assert.Throws<NotSupportedException>(() => VariableHelper.ConvertToType(VarType.NA, "x"));
        }

        [Fact]
        public void GetMatchQuality_RanksExactCasePrefixContainsInOrder_AndRejectsOthers()
        {
            // Scale: 5 exact, 4 equal ignoring case, 3 prefix, 2 contained, 1 letters in order
            // ("fp"), -1 no match; empty input gives 0.
            Assert.Equal(5, AvalonEditExt.GetMatchQuality("file_path", "file_path"));
            Assert.Equal(4, AvalonEditExt.GetMatchQuality("file_path", "FILE_PATH"));
            Assert.Equal(3, AvalonEditExt.GetMatchQuality("file_path", "Fi"));
            Assert.Equal(2, AvalonEditExt.GetMatchQuality("file_path", "PATH"));
            Assert.Equal(1, AvalonEditExt.GetMatchQuality("file_path", "fp"));
            Assert.Equal(-1, AvalonEditExt.GetMatchQuality("file_path", "pf"));
            Assert.Equal(-1, AvalonEditExt.GetMatchQuality("file_path", "ff_"));
            Assert.Equal(0, AvalonEditExt.GetMatchQuality("file_path", ""));
        }
    }
}

/*
 * Tests for XmlTranslator against Translation.xml in the test output folder. Lookups use the
 * General group, or the current group with General as the fallback, and return the source text
 * when neither has it. The tests also load from a stream, append and include XML, merge an
 * embedded resource, and translate the texts across a Form's control tree.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Seal.STranslator;
using Xunit;

namespace Seal.Tests
{
    public class TranslatorTests
    {
        static readonly string XmlFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Translation.xml");

        [Fact]
        public void Translator_FromFile_UsesGeneralThenCurrentGroup()
        {
            var translator = new XmlTranslator(XmlFile);
            Assert.Equal("Fichier", translator.tr("File"));
            Assert.Equal("Open", translator.tr("Open"));
            // A translation can span lines; it comes back joined with Environment.NewLine.
            Assert.Equal("Ligne 1" + Environment.NewLine + "Ligne 2", translator.tr("Two lines"));

            translator.beginGroup("MainForm");
            Assert.Equal("Ouvrir", translator.tr("Open"));
            Assert.Equal("Fichier", translator.tr("File"));
            Assert.Equal("Unknown", translator.tr("Unknown"));
            translator.endGroup();
            Assert.Equal("Open", translator.tr("Open"));
        }

        [Fact]
        public void Translator_StreamIncludeAppendAndResourceMerge()
        {
            var translator = new XmlTranslator(new StreamReader(XmlFile));
            // Append adds or overrides entries, so File now gives Datei; malformed XML returns
            // false and leaves the table as it was.
            Assert.True(translator.Append("<T><Group name='General'><String><Source>File</Source><Dest>Datei</Dest></String></Group></T>"));
            Assert.Equal("Datei", translator.tr("File"));
            Assert.False(translator.Append("<T><Group"));
            Assert.Equal("Datei", translator.tr("File"));

            // Include reloads the file, so its entry for File wins again; a missing file throws
            // instead of returning false.
            Assert.True(translator.Include(XmlFile));
            Assert.Equal("Fichier", translator.tr("File"));
            Assert.Throws<FileNotFoundException>(() => translator.Include(XmlFile + ".none"));

            // Starts from an empty <T/> document; PresetAssemblyTransfer takes the assembly's full
            // name and a manifest resource name and sets attached once the resource's strings are
            // merged.
            var fromResource = new XmlTranslator(new StreamReader(new MemoryStream(Encoding.ASCII.GetBytes("<T/>"))));
            var attached = false;
            fromResource.PresetAssemblyTransfer(GetType().Assembly.FullName, "Seal.Tests.Translation.xml", ref attached);
            Assert.True(attached);
            Assert.Equal("Nom", fromResource.tr("Name"));
        }

        [Fact]
        public void Translator_TranslatesControlTree()
        {
            var translator = new XmlTranslator(XmlFile);
            using (var form = new Form { Text = "Main" })
            {
                var menu = new MenuStrip();
                var file = new ToolStripMenuItem("File");
                file.DropDownItems.Add("Close");
                menu.Items.Add(file);
                var group = new GroupBox { Text = "Name" };
                var check = new CheckBox { Text = "Open" };
                group.Controls.Add(check);
                var combo = new ComboBox();
                // The int item is left untouched, and the selected index survives replacing the
                // item texts.
                combo.Items.AddRange(new object[] { "Open", "Other", 5 });
                combo.SelectedIndex = 1;
                // Items of a data-bound combo are not translated.
                var bound = new ComboBox { DataSource = new[] { "Open" } };
                var list = new ListView();
                list.Columns.Add("Name");
                form.Controls.AddRange(new Control[] { menu, group, combo, bound, list });
                form.Show();

                translator.beginGroup("MainForm");
                translator.tr_controls(form);
                translator.endGroup();

                Assert.Equal("Principal", form.Text);
                Assert.Equal("Fichier", file.Text);
                Assert.Equal("Fermer", file.DropDownItems[0].Text);
                Assert.Equal("Nom", group.Text);
                Assert.Equal("Ouvrir", check.Text);
                Assert.Equal(new object[] { "Ouvrir", "Other", 5 }, new object[] { combo.Items[0], combo.Items[1], combo.Items[2] });
                Assert.Equal(1, combo.SelectedIndex);
                Assert.Equal("Open", bound.Items[0]);
                Assert.Equal("Nom", list.Columns[0].Text);
            }
        }
    }
}

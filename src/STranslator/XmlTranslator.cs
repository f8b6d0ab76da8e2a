/*
 * Loads translation tables from XML and applies them to Windows Forms controls. In the XML, each
 * Group element holds String entries that map a Source text to a Dest text. The constructors,
 * Include and Append all parse a document and pass it to readGroups, which merges the groups into
 * one shared dictionary keyed by group name. A group named "General" becomes the fallback table.
 * beginGroup and endGroup push and pop the group used for lookups, so calls must be paired around
 * a block of translations; tr looks up one string, and tr_controls walks a control tree, sending
 * each control to a type-specific tr_ method.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

namespace Seal.STranslator
{
    // XmlTranslator: translate from a language to UI controls
    public class XmlTranslator
    {
        /// <summary>
        /// Builds a translator from an XML file; any load or parse failure clears both tables and
        /// rethrows, so no partly read tables remain on the object.
        /// </summary>
        public XmlTranslator(string filename)
        {
            try
            {
                GroupStack = new Stack<Dictionary<string, string>>();
                XmlDocument doc = new XmlDocument();
                // With no resolver, loading does not fetch external DTDs or entities that the file
                // refers to.
                doc.XmlResolver = null;
                doc.Load(filename);
                readGroups(doc.DocumentElement);
                // Lookups start with no group selected, so tr consults only General until
                // beginGroup is called.
                CurrentGroup = null;
                //Default General
                if (Groups != null)
                {
                    // General points at the same dictionary object stored under "General", so
                    // entries later merged into that group by Include or Append also show through
                    // General.
                    if (General == null && Groups.ContainsKey("General")) General = Groups["General"];
                }
            }
            catch
            {
                General = null;
                Groups = null;
                throw;
            }
        }

        /// <summary>
        /// Shares, not copies, the source's dictionaries and group stack, so groups loaded or begun
        /// through either instance are seen by both.
        /// </summary>
        public XmlTranslator(XmlTranslator src)
        {
            Groups = src.Groups;
            General = src.General;
            CurrentGroup = src.CurrentGroup;
            GroupStack = src.GroupStack;
        }
        /// <summary>
        /// Merges another file into the existing tables; a Source already present in a group gets
        /// the new Dest. Failures are rethrown, so the method either returns true or throws.
        /// </summary>
        public bool Include(string filename)
        {
            bool bRet = false;

            try
            {
                // Creates the stack if missing so that later beginGroup calls have somewhere to
                // push.
                if (GroupStack == null) GroupStack = new Stack<Dictionary<string, string>>();
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(filename);
                readGroups(doc.DocumentElement);
                //Default General
                if (Groups != null)
                {
                    // General is filled only if it is still unset; a General that is already
                    // chosen keeps its reference.
                    if (General == null && Groups.ContainsKey("General")) General = Groups["General"];
                }
                bRet = true;
            }
            catch
            {
                bRet = false;
                throw;
            }

            return bRet;
        }
        /// <summary>
        /// Performs the same merge as Include, but from an XML string. Unlike Include, it swallows
        /// every failure and reports it only through a false return, so a failure inside readGroups
        /// can leave some groups already merged.
        /// </summary>
        public bool Append(string xml)
        {
            bool bRet = false;

            try
            {
                if (GroupStack == null) GroupStack = new Stack<Dictionary<string, string>>();
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(xml);
                readGroups(doc.DocumentElement);
                //Default General
                if (Groups != null)
                {
                    if (General == null && Groups.ContainsKey("General")) General = Groups["General"];
                }
                bRet = true;
            }
            catch
            {
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// Performs the same loading as the file constructor, reading the XML from an already
        /// opened reader.
        /// </summary>
        public XmlTranslator(StreamReader reader)
        {
            try
            {
                GroupStack = new System.Collections.Generic.Stack<System.Collections.Generic.Dictionary<string, string>>();
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(reader);
                readGroups(doc.DocumentElement);
                //Default General
                if (Groups != null)
                {
                    if (General == null && Groups.ContainsKey("General")) General = Groups["General"];
                }
                CurrentGroup = null;
            }
            catch
            {
                General = null;
                Groups = null;
                throw;
            }
        }

        /// <summary>
        /// Unlike the file overload, this one reassigns General whenever the merged tables contain
        /// a "General" group. It also resets CurrentGroup, which drops any group begun with
        /// beginGroup while its pushed entries stay on the stack.
        /// </summary>
        public bool Include(StreamReader reader)
        {
            bool bRet = false;

            try
            {
                if (GroupStack == null) GroupStack = new Stack<Dictionary<string, string>>();
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(reader);
                readGroups(doc.DocumentElement);
                //Default General
                if (Groups != null && Groups.ContainsKey("General")) General = Groups["General"];
                CurrentGroup = null;
                bRet = true;
            }
            catch
            {
                bRet = false;
                throw;
            }

            return bRet;
        }

        /// <summary>
        /// Collects every Group element at any depth below the root, and every String element at
        /// any depth inside each group. Only the first Source and first Dest of a String are used,
        /// and a String missing either is skipped. Because the search covers all descendants, a
        /// Group nested in another also adds its Strings to the outer group.
        /// </summary>
        private void readGroups(System.Xml.XmlElement root)
        {
            if (root == null) return;

            try
            {
                if (Groups == null) Groups = new Dictionary<string, Dictionary<string, string>>();

                XmlNodeList groupNodes = root.GetElementsByTagName("Group");
                if (groupNodes != null)
                {
                    foreach (XmlNode gn in groupNodes)
                    {
                        Dictionary<string, string> list = new Dictionary<string, string>();
                        XmlElement groupElement = gn as XmlElement;
                        string groupName = groupElement.GetAttribute("name");
                        XmlNodeList stringNodes = groupElement.GetElementsByTagName("String");
                        foreach (XmlNode sn in stringNodes)
                        {
                            XmlElement se = sn as XmlElement;
                            if (se != null)
                            {
                                XmlNodeList srcNodes = se.GetElementsByTagName("Source");
                                XmlNodeList dstNodes = se.GetElementsByTagName("Dest");
                                if (srcNodes != null && dstNodes != null && 0 < srcNodes.Count && 0 < dstNodes.Count)
                                {
                                    string from = srcNodes[0].InnerText;
                                    // Within one document, the first entry for a Source wins. For
                                    // example, Strings mapping "Open" to "A" and then to "B" leave
                                    // "Open" mapped to "A".
                                    if (!list.ContainsKey(from))
                                    {
                                        string to = dstNodes[0].InnerText;
                                        list.Add(from, to);
                                    }
                                }
                            }
                        }
                        //new group
                        if (!Groups.ContainsKey(groupName))
                        {
                            Groups.Add(groupName, list);
                        }
                        else
                        {
                            Dictionary<string, string> cur = Groups[groupName];
                            if (cur == null)
                            {
                                Groups.Add(groupName, list);
                            }
                            else
                            {
                                //Add or replace elements
                                foreach (KeyValuePair<string, string> entry in list)
                                {
                                    if (cur.ContainsKey(entry.Key))
                                        cur[entry.Key] = entry.Value;
                                    else
                                        cur.Add(entry.Key, entry.Value);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Assembly translations were attached to assemblies as resource.
        /// Call this function to transfer presets onto this object.
        /// Tranfer requires to be done only once, so use 'attached_transfer' variable.
        /// </summary>
        /// <param name="assembly_name">Assembly name : System.Reflection.AssemblyName tmp; GetType().Assembly.GetName(); tmp.FullName;</param>
        /// <param name="resource_name">Resource name: $$ manifest = this.GetType().Assembly.GetManifestResourceNames(); $$ </param>
        /// <param name="attached_transfer">Used as flag for resource has been transferred or not.</param>
        public void PresetAssemblyTransfer(string assembly_name, string resource_name, ref bool attached_transfer)
        {
            // After one successful pass sets the flag, later calls do nothing.
            if (!attached_transfer)
            {
                try
                {
                    Assembly asm = Assembly.Load(assembly_name);
                    // A missing resource yields a null stream, and the flag is still set below, so
                    // a wrong name is not retried. Append swallows XML errors, so a malformed
                    // resource also counts as transferred. Only a failure to load the assembly or
                    // to read the stream leaves the flag false for another try.
                    using (Stream assembly_stream = asm.GetManifestResourceStream(resource_name))
                    {
                        if (assembly_stream != null)
                        {
                            using (StreamReader reader = new StreamReader(assembly_stream))
                            {
                                string inner_xml = reader.ReadToEnd();
                                if (inner_xml != null)
                                {
                                    this.Append(inner_xml);
                                }
                            }
                        }
                    }
                    attached_transfer = true;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Saves the current group on the stack before switching, even when the name is unknown. An
        /// unknown name keeps the current group active, so the matching endGroup still restores the
        /// right one.
        /// </summary>
        public void beginGroup(string group)
        {
            try
            {
                GroupStack.Push(CurrentGroup);
                if (Groups.ContainsKey(group))
                {
                    CurrentGroup = Groups[group];
                }
            }
            catch (Exception)
            {
            }
        }
        public void endGroup()
        {
            try
            {
                // Calls to endGroup beyond the number of beginGroup calls find an empty stack and
                // change nothing.
                if (0 < GroupStack.Count)
                {
                    CurrentGroup = GroupStack.Pop();
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Returns the input unchanged when no table has it; null and empty strings pass through
        /// untouched.
        /// </summary>
        public string tr(string from)
        {
            if (string.IsNullOrEmpty(from)) return from;

            string to = null;
            if (General != null && General.ContainsKey(from)) to = General[from];
            // The current group is checked after General, so its entry overrides. For example,
            // with General mapping Save→"Save" and the group mapping Save→"Store", tr("Save")
            // returns "Store".
            if (CurrentGroup != null && CurrentGroup.ContainsKey(from)) to = CurrentGroup[from];

            if (to != null)
            {
                // Each backslash followed by n in the Dest text becomes a real line break, so
                // "Line one\nLine two" in the XML shows on two lines.
                from = to.Replace("\\n", Environment.NewLine);
            }

            return from;
        }
        /// <summary>
        /// Only the first matching type runs, so order matters: MenuStrip and ContextMenuStrip
        /// derive from ToolStrip and are tested before it, which lets their nested drop-down items
        /// be visited. Controls of unlisted types are not translated themselves, but their children
        /// still are.
        /// </summary>
        public void tr_controls(Control control)
        {
            if (control is Form) tr_Form((Form)control);
            else if (control is ContextMenuStrip) tr_ContextMenu(control as ContextMenuStrip);
            else if (control is MenuStrip) tr_MenuStrip(control as MenuStrip);
            else if (control is TabControl) tr_TabControl((TabControl)control);
            else if (control is Panel) tr_Panel((Panel)control);
            else if (control is Label) tr_Label((Label)control);
            else if (control is Button) tr_Button((Button)control);
            else if (control is RadioButton) tr_RadioButton((RadioButton)control);
            else if (control is CheckBox) tr_CheckBox((CheckBox)control);
            else if (control is ComboBox) tr_ComboBox((ComboBox)control);
            else if (control is GroupBox) tr_GroupBox((GroupBox)control);
            else if (control is TextBox) tr_TextBox((TextBox)control);
            else if (control is ToolStrip) tr_ToolStrip((ToolStrip)control);
            else if (control is ListBox) tr_ListBox((ListBox)control);
            else if (control is ListView) tr_ListView((ListView)control);

            // Children are visited after the parent. A TabControl's pages are also children; since
            // TabPage derives from Panel, they reach the empty tr_Panel here after tr_TabControl
            // has already translated them.
            if (control != null && control.HasChildren)
            {
                foreach (Control child in control.Controls)
                    tr_controls(child);
            }
        }

        public void tr_Form(Form ctl)
        {
            ctl.Text = tr(ctl.Text);
        }

        public void tr_MenuStrip(MenuStrip menu)
        {
            if (menu != null)
            {
                ToolStripItemCollection items = menu.Items;
                if (items != null && 0 < items.Count)
                {
                    foreach (ToolStripItem child in items)
                    {
                        tr_ToolStripMenuItem(child);
                    }
                }
            }
        }
        /// <summary>
        /// Recurses into drop-down items, so submenus at any depth are translated along with each
        /// item's tool tip.
        /// </summary>
        public void tr_ToolStripMenuItem(ToolStripItem child)
        {
            child.Text = tr(child.Text);
            child.ToolTipText = tr(child.ToolTipText);
            ToolStripMenuItem childItem = child as ToolStripMenuItem;
            if (childItem != null && childItem.HasDropDownItems)
            {
                foreach (ToolStripItem dropitem in childItem.DropDownItems)
                {
                    tr_ToolStripMenuItem(dropitem);
                }
            }
        }
        public void tr_ContextMenu(ContextMenuStrip contextMenu)
        {
            if (contextMenu != null)
            {
                ToolStripItemCollection items = contextMenu.Items;
                if (items != null && 0 < items.Count)
                {
                    foreach (ToolStripItem child in items)
                    {
                        tr_ToolStripMenuItem(child);
                    }
                }
            }
        }
        /// <summary>
        /// Translates a MenuItem and, recursively, every item below it.
        /// </summary>
        public void tr_MenuItem(MenuItem mitem)
        {
            if (mitem != null)
            {
                mitem.Text = tr(mitem.Text);
                if (mitem.MenuItems != null)
                {
                    foreach (MenuItem mitemChild in mitem.MenuItems)
                    {
                        tr_MenuItem(mitemChild);
                    }
                }
            }
        }
        public void tr_TabControl(TabControl control)
        {
            if (control != null)
            {
                control.Text = tr(control.Text);
                if (control.TabPages != null)
                {
                    foreach (TabPage tabChild in control.TabPages)
                    {
                        tr_TabPage(tabChild);
                    }
                }
            }
        }

        public void tr_TabPage(TabPage control)
        {
            if (control != null)
            {
                control.Text = tr(control.Text);
                control.ToolTipText = tr(control.ToolTipText);
            }
        }
        /// <summary>
        /// Only the strip's top-level items are translated here; drop-down children of its items
        /// are not visited.
        /// </summary>
        public void tr_ToolStrip(System.Windows.Forms.ToolStrip ctl)
        {
            ToolStripItemCollection items = ctl.Items;
            if (items != null && 0 < items.Count)
            {
                foreach (ToolStripItem child in items)
                {
                    tr_ToolStripItem(child);
                }
            }
        }
        public void tr_ToolStripItem(ToolStripItem child)
        {
            child.Text = tr(child.Text);
            child.ToolTipText = tr(child.ToolTipText);
        }

        /// <summary>
        /// Panels have no text of their own; their children are handled by the recursion in
        /// tr_controls.
        /// </summary>
        public void tr_Panel(Panel ctl)
        {
        }

        public void tr_Label(Label ctl)
        {
            ctl.Text = tr(ctl.Text);
        }

        public void tr_Button(Button ctl)
        {
            ctl.Text = tr(ctl.Text);
        }

        public void tr_RadioButton(RadioButton ctl)
        {
            ctl.Text = tr(ctl.Text);
        }

        public void tr_CheckBox(CheckBox ctl)
        {
            ctl.Text = tr(ctl.Text);
        }

        public void tr_ComboBox(ComboBox ctl)
        {
            ctl.Text = tr(ctl.Text);
            // Items of a bound combo box come from its DataSource and can't be replaced.
            if (ctl.DataSource != null) return;
            // Clear resets the selection, so the index is restored afterwards to reselect the same
            // position: index 2 stays 2, and -1 (no selection) stays -1.
            int selected = ctl.SelectedIndex;
            List<object> items = new List<object>();
            foreach (object nativetext in ctl.Items)
            {
                // Items are stored as objects, so the list is rebuilt: strings are translated and
                // every other item is kept as is.
                items.Add(nativetext is string ? tr((string)nativetext) : nativetext);
            }
            ctl.Items.Clear();
            foreach (object traslated in items)
            {
                ctl.Items.Add(traslated);
            }
            ctl.SelectedIndex = selected;
        }

        public void tr_GroupBox(GroupBox ctl)
        {
            ctl.Text = tr(ctl.Text);
        }

        public void tr_TextBox(TextBox ctl)
        {
            ctl.Text = tr(ctl.Text);
        }

        public void tr_ListBox(ListBox ctl)
        {
            ctl.Text = tr(ctl.Text);
        }

        public void tr_ListView(ListView ctl)
        {
            ctl.Text = tr(ctl.Text);
            foreach (ColumnHeader col in ctl.Columns)
            {
                // Column headers are translated; list items are left as they are.
                col.Text = tr(col.Text);
            }
        }

        /// <summary>
        /// Maps each group name to its Source→Dest table, built up across every load and merge.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> Groups = null;
        /// <summary>
        /// Fallback table, normally the same dictionary as the "General" group.
        /// </summary>
        private Dictionary<string, string> General = null;
        /// <summary>
        /// Table selected by beginGroup; null means lookups use only General.
        /// </summary>
        private Dictionary<string, string> CurrentGroup = null;
        /// <summary>
        /// Holds the CurrentGroup values saved by beginGroup calls that have not yet been ended.
        /// </summary>
        private Stack<Dictionary<string, string>> GroupStack = null;
    }
}

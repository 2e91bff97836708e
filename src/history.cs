/*
 * Keeps the clipboard history as WPF menu items grouped under day headers and stores them in a
 * text file. In that file a "[yyyy-MM-dd]" line starts a day, and each entry's text line is
 * followed by a "|count" line. loadentries fills dateEntries, childs, entrylist and nullentrylist
 * from the file; addentry and count change them at run time; Saveall writes them back in the same
 * layout. Entries with count zero live in nullentrylist and the rest in entrylist, both keyed by
 * entry text. subEntries is shared scratch space: makeEntry acts on whatever item a caller last
 * placed at its end, and chkEntry only knows texts that fillHistory or an earlier chkEntry put
 * into hashlist.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Drawing;
using System.Collections;

using System.Globalization;

namespace Wpf
{
    public class history
    {
        /// <summary>
        /// Entries that were reused or clicked, keyed by header text; updateEntry moves an entry
        /// here from nullentrylist once it is clicked or has a nonzero count.
        /// </summary>
        public Dictionary<string, Entry> entrylist;
        /// <summary>
        /// Entries with a count of zero, keyed by header text; getnullentries builds the
        /// never-reused submenu from them, and addNullentry never stores a key twice.
        /// </summary>
        public Dictionary<string, Entry> nullentrylist;
        public IniFile historyfile;
        /// <summary>
        /// Maps entry text to a yyyy-MM-dd date string; fillHistory fills it from the file and
        /// chkEntry stamps today's date on every lookup.
        /// </summary>
        public Hashtable hashlist = new Hashtable();

        /// <summary>
        /// List for the MenuItems of the (previous) days only --> ["2014-09-15"]
        /// </summary>
        public List<MenuItem> dateEntries;
        /// <summary>
        /// List for the MenuItems of the sub-items for each date
        /// </summary>
        public List<MenuItem> subEntries;
        /// <summary>
        /// List for the MenuItems for the Top xx
        /// </summary>
        public List<MenuItem> topEntries;
        /// <summary>
        /// List for the MenuItems with no history -->  entries with counter 0
        /// </summary>
        public List<MenuItem> nullEntries;
        /// <summary>
        /// Dictionary with the subEntries sorted by date
        /// </summary>
        public Dictionary<string, List<MenuItem>> childs;

        public history()
        {
            // The history file sits beside the executable.
            string iniPath = Path.Combine(System.Windows.Forms.Application.StartupPath, "history.txt");
            historyfile = new IniFile(iniPath);
            loadentries();
        }

        /// <summary>
        /// Save current entries and nullentries to the history file
        /// </summary>
        public void Saveall()
        {
            String[] hl;
            int j = 0;
            // Sized for one section line per date plus a text line and a count line per entry;
            // slots left unfilled stay null and are written as empty lines, which loadentries
            // skips.
            hl = new String[dateEntries.Count + (entrylist.Count * 2) + (nullentrylist.Count * 2)];

            try
            {
                App.logDebug("now saving DateEntries: " + dateEntries.Count() + 
                    " | entrieList: " + entrylist.Count() + 
                    " | nullEntries: " + nullentrylist.Count() + " ");

                // iterate over dateEntries and write to history file
                foreach (MenuItem dmi in dateEntries)
                {
                    string d = dmi.Header.ToString();

                    if (App.withdays)
                    {
                        // With weekday display a header such as "2014-09-15 Mo" loses its last
                        // three characters, leaving "2014-09-15", which is bracketed as the
                        // section line and matches the yyyy-MM-dd form of Entry.Datum below.
                        d = d.Substring(0, d.Length - 3);
                    }
                    else
                    {
                        // Without it the header keeps the brackets of its section line.
                        d = d.Trim('[', ']');
                    }

                    // The section line is written whenever either list holds anything, even if no
                    // entry follows for this date.
                    if (entrylist.Values.Count > 0 || nullentrylist.Values.Count > 0)
                        hl.SetValue("[" + d + "]", j++);
                    // Each entry is written under the date equal to its Datum as its header text
                    // followed by "|" and its count, the layout loadentries reads back.
                    foreach (Entry le in entrylist.Values)
                    {
                        if (le.Datum.ToString("yyyy-MM-dd") == d)
                        {
                            hl.SetValue(le.Menuitem.Header.ToString(), j++);
                            hl.SetValue("|" + le.Nummer, j++);
                        }
                    }
                    foreach (Entry nle in nullentrylist.Values)
                    {
                        if (nle.Datum.ToString("yyyy-MM-dd") == d)
                        {
                            hl.SetValue(nle.Menuitem.Header.ToString(), j++);
                            hl.SetValue("|" + nle.Nummer, j++);
                        }
                    }
                }
                // Replaces the whole file; an exception in the loop above skips this write, so the
                // old file stays and the error is only logged.
                File.WriteAllLines(historyfile.path, hl);
            }
            catch (Exception ex)
            {
                App.logError("IDX10: " + ex.Message);
            }
            App.logDebug("--- history saved ---");
        }

        /// <summary>
        /// Load the history file and populate dateEntries and entrylist and nullentrylist
        /// </summary>
        private void loadentries()
        {
            // intialise the lists
            dateEntries = new List<MenuItem>();
            subEntries = new List<MenuItem>();
            childs = new Dictionary<string, List<MenuItem>>();
            entrylist = new Dictionary<string, Entry>();
            nullentrylist = new Dictionary<string, Entry>();

            try
            {
                // A missing or unreadable file throws here and lands in the outer catch, leaving
                // all lists empty.
                using (StreamReader sr = File.OpenText(historyfile.path))
                {
                    String s = null;

                    while ((s = sr.ReadLine()) != null)
                    {
                        if (s.Length > 0)
                        {
                            MenuItem m = new MenuItem();
                            m.Header = s;
                            // new date found
                            if (s.StartsWith("["))
                            {
                                // append the weekday to the date
                                if (App.withdays)
                                    m.Header = withdays(m.Header.ToString());

                                // Each inner catch logs and rethrows, so a failing line also
                                // reaches the outer catch and stops loading with the lists only
                                // partly filled.
                                try
                                {
                                    dateEntries.Add(m);
                                }
                                catch (Exception e) {
                                    App.logError("IDX3-1: " + m.Header.ToString() + e.Message);
                                    throw;
                                }

                                // store child-items for this date
                                if (subEntries.Count > 0)
                                {
                                    // The items collected since the previous date line belong to
                                    // that date, which is now second to last because the new date
                                    // was just added; they are sorted by text and stored under its
                                    // header. A date header seen twice makes childs.Add throw.
                                    subEntries.Sort((m1, m2) => m1.Header.ToString().CompareTo(m2.Header.ToString()));

                                    try
                                    {
                                        childs.Add(dateEntries[dateEntries.Count - 2].Header.ToString(), subEntries);
                                    }
                                    catch (Exception e)
                                    {
                                        App.logError("IDX3-2: " + dateEntries[dateEntries.Count - 2].Header.ToString() + e.Message);
                                        throw;
                                    }
                                    subEntries = new List<MenuItem>();
                                }
                            }
                            // add  item 
                            else if (s.StartsWith("|") && subEntries.Count > 0)
                            {
                                int nr = 1;
                                // int.TryParse sets nr to 0 when the text after "|" is not a
                                // number, so such a line counts as zero.
                                int.TryParse(s.Substring(1), out nr);

                                // remove no-count
                                if (nr == 0)
                                {
                                    // A zero count moves the preceding item out of the day's
                                    // submenu into nullentrylist, dated by the current header.
                                    DateTime d = lastHeaderDate();
                                    try
                                    {
                                        if (!nullentrylist.ContainsKey(subEntries[subEntries.Count - 1].Header.ToString()))
                                        {
                                            nullentrylist.Add(subEntries[subEntries.Count - 1].Header.ToString(), new Entry(d, subEntries[subEntries.Count - 1], 0));
                                        }
                                    }
                                    catch (Exception e) {
                                        App.logError("IDX3-3: " + subEntries[subEntries.Count - 1].Header.ToString() + e.Message);
                                        throw;
                                    }
                                    subEntries.RemoveAt(subEntries.Count - 1);
                                }
                                // makeEntry registers the last pending item with this count unless
                                // entrylist already holds its text; after the removal above it
                                // refers to the item before the removed one.
                                if (subEntries.Count > 0)
                                {
                                    makeEntry(nr);
                                }
                            }
                            // item found - store it in subEntries
                            else if (!s.StartsWith("|"))
                            {
                                try
                                {
                                    // Entry lines collect here until the next date line closes the
                                    // day.
                                    subEntries.Add(m);
                                }
                                catch (Exception e) {
                                    App.logError("IDX3-4: " + m.Header.ToString() + e.Message);
                                    throw;
                                }
                            }
                        }
                    }

                    // add any remaining child items to current date
                    if (subEntries.Count > 0)
                    {
                        // The final day's items have no following date line, so they go to the
                        // last date read unless that header already has children.
                        subEntries.Sort((m1, m2) => m1.Header.ToString().CompareTo(m2.Header.ToString()));
                        if (!childs.ContainsKey(dateEntries[dateEntries.Count - 1].Header.ToString()))
                        {
                            try
                            {
                                childs.Add(dateEntries[dateEntries.Count - 1].Header.ToString(), subEntries);
                            }
                            catch (Exception e) {
                                App.logError("IDX3-5: " + dateEntries[dateEntries.Count - 1].Header.ToString() + e.Message);
                                throw;
                            }
                        }
                        subEntries = new List<MenuItem>();
                    }

                    // sort the menu
                    dateEntries.Sort((m1, m2) => m1.Header.ToString().CompareTo(m2.Header.ToString()));

                    // assign child items to their parent
                    foreach (MenuItem dmi in dateEntries)
                    {
                        // dateEntries is now oldest first, since date-first headers sort lexically
                        // by date, so today's header, once there, is the last one, which makeEntry
                        // and updateEntry date new entries by; each date gets a copy of its child
                        // list, and a date without children gets no submenu.
                        if (childs.ContainsKey(dmi.Header.ToString()))
                        {
                            dmi.ItemsSource = childs[dmi.Header.ToString()].ToList();
                        }
                    }
                }
                App.logDebug("now loaded dateEntries: " + dateEntries.Count + " | entrylist: " + entrylist.Count + " | nullEntries: " + nullentrylist.Count);
            }
            catch (Exception ex) {
                App.logError("IDX3: " + ex.Message);
            }
        }

        /// <summary>
        /// Drops every date with an empty submenu from a copy of dateEntries, so Saveall still
        /// writes the null entries of those dates, and sorts the rest newest first. Above
        /// App.historyentries only the newest are returned, in ascending order: five dates 01 to 05
        /// with a limit of 3 give 03, 04, 05. Otherwise the copy is returned, newest first.
        /// </summary>
        public List<MenuItem> getentries()
        {
            List<MenuItem> dateEntries = new List<MenuItem>(this.dateEntries);
            for (int i = 0; i < dateEntries.Count; i++)
            {
                if (dateEntries[i].Items.Count == 0)
                {
                    dateEntries.RemoveAt(i);
                    // Stepping back keeps the loop from skipping the item that slid into the
                    // removed slot.
                    i--;
                }
            }
            dateEntries.Sort((m1,m2) => m2.Header.ToString().CompareTo(m1.Header.ToString()));
            if (dateEntries.Count > App.historyentries) {
                List<MenuItem> d = new List<MenuItem>();
                for (int i = 0; i < App.historyentries; i++)
                {
                        d.Add(dateEntries[i]);
                    }
                d.Reverse();
                return d;
            }
            else
                return dateEntries;
        }

        /// <summary>
        /// Get the first x Entries for the NullMenu / Display the null items as a submenu ::  some kind of filter !!  
        /// </summary>
        /// <returns>list of items to be shown in Null-Submenu</returns>
        internal IEnumerable getnullentries()
        {
            // Rebuilt on every call from fresh menu items that copy each zero-count entry's text
            // and icon, with the entry date as tooltip.
            nullEntries = new List<MenuItem>();

            MenuItem n;
            foreach (Entry ne in nullentrylist.Values)
            {
                if (ne.Nummer == 0)
                {
                    n = new MenuItem();
                    n.Header = ne.Menuitem.Header;
                    n.Icon = ne.Menuitem.Icon;
                    n.ToolTip = ne.Datum;
                    nullEntries.Add(n);
                }
            }

            // return as many sorted nullentries as allowed in settings
            nullEntries.Sort((m1, m2) => DateTime.Parse(m2.ToolTip.ToString()).CompareTo(DateTime.Parse(m1.ToolTip.ToString())));
            // The sort parses each tooltip back into a date, newest first; above App.nullentries
            // only the newest are kept and then reversed, so the list runs oldest to newest.
            if (nullEntries.Count > App.nullentries) {
                List<MenuItem> ne = new List<MenuItem>();
                for (int i = 0; i < App.nullentries; i++)
                {
                    ne.Add(nullEntries[i]);
                }
                ne.Reverse();
                return ne;
            } else return nullEntries;
        }
        /// <summary>
        /// Get the first x Entries for the TopMenu / Display the top items as a submenu ::   some kind of filter !!  
        /// </summary>
        /// <returns>list of items to be shown in Top-Submenu</returns>
        internal IEnumerable gettopentries()
        {
            // Collects entries with a count above zero and shows the count as an "Nx" tooltip.
            topEntries = new List<MenuItem>();

            MenuItem n;
            foreach (Entry ne in entrylist.Values)
            {
                if (ne.Nummer > 0)
                {
                    n = new MenuItem();
                    n.Header = ne.Menuitem.Header;
                    n.Icon = ne.Menuitem.Icon;
                    n.ToolTip = ne.Nummer + "x"; 
                    topEntries.Add(n);
                }
            }

            // return as many sorted topentries as allowed in settings
            topEntries.Sort((m1, m2) => int.Parse(m1.ToolTip.ToString().TrimEnd('x')).CompareTo(int.Parse(m2.ToolTip.ToString().TrimEnd('x'))));
            // The sort compares the counts of the tooltips ascending, so reversing puts the
            // highest count first; the limit branch takes the first App.topentries items and
            // reverses them again.
            topEntries.Reverse();            
            if (topEntries.Count > App.topentries) {
                List<MenuItem> te = new List<MenuItem>();
                for (int i = 0; i < App.topentries; i++)
                {
                    te.Add(topEntries[i]);
                }
                te.Reverse();
                return te;
            }
            else return topEntries;
        }

        /// <summary>
        /// On use, every entrylist item with this text gets its count raised by one and its date
        /// set to now. Today's header is added when missing, so Saveall writes the entry under it.
        /// </summary>
        internal void count(string link)
        {
            string dt = todayHeader();
            if (!dateEntries.Exists(mi => mi.Header.ToString() == dt))
                dateEntries.Add(new MenuItem { Header = dt });

            bool done = false;
            foreach (KeyValuePair<string, Entry> pair in entrylist)
            {
                if (pair.Value.Menuitem.Header.ToString() == link)
                {
                    pair.Value.Nummer += 1;
                    // save last use
                    pair.Value.Datum = DateTime.Now;
                    done = true;
                }
            }

            // If no entrylist item matched, a matching null entry is passed to updateEntry as
            // clicked, which moves it into entrylist with its stored count; a text chkEntry does
            // not know yet goes through makeEntry and stays a null entry.
            if (!done)
            {
                subEntries = new List<MenuItem>();
                foreach (KeyValuePair<string, Entry> pair in nullentrylist)
                {
                    if (pair.Value.Menuitem.Header.ToString() == link)
                    {
                        MenuItem m = new MenuItem();
                        m.Header = link;
                        subEntries.Add(m);
                        if (!chkEntry(link))
                        {
                            makeEntry(0);
                        }
                        else
                        {
                            updateEntry(m,true);
                        }
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Adds a copied text under today's date unless today's submenu already holds it, appending
        /// today's date item to dateEntries when missing.
        /// </summary>
        internal void addentry(string link, bool show)
        {
            MenuItem m;

            //--  date
            string dt = todayHeader();

            bool newentry = true;
            // not existent for today ?
            foreach (MenuItem mi in dateEntries)
            {
                if (mi.Header.ToString() == dt)
                {

                    foreach (MenuItem mj in mi.Items)
                    {
                        if (mj.Header.ToString() == link)  //--  link
                            newentry = false;
                    }
                }
            }

            if (newentry)
            {
                subEntries = new List<MenuItem>();

                bool datefound = false;
                m = new MenuItem();

                foreach (MenuItem mi in dateEntries)
                {
                    if (mi.Header.ToString() == dt)
                    {
                        datefound = true;
                    }
                }
                if (!datefound)
                {
                    m.Header = dt;
                    dateEntries.Add(m);
                }

                m = new MenuItem();
                m.Header = link;
                subEntries.Add(m);
                // A text unknown to hashlist becomes a new zero-count entry; a known one goes
                // through updateEntry, which puts it in entrylist when show is set or it already
                // has a count.
                if (!chkEntry(link))
                {
                    makeEntry(0);
                }
                else
                {
                    updateEntry(m, show);
                }

                // rebuild the submenu of today
                if (show)
                {
                    // Today's submenu is rebuilt with the new item first, then its earlier items;
                    // childs is replaced, so afterwards it holds only today's list.
                    foreach (MenuItem mi in dateEntries)
                    {
                        if (mi.Header.ToString().Equals(dt))
                        {
                            childs = new Dictionary<string, List<MenuItem>>();
                            foreach (MenuItem mj in mi.Items)
                            {
                                if (!mj.Header.ToString().Equals(link))
                                    subEntries.Add(mj);
                            }
                            // theId must be set before FindIndex, because findMenuItem compares
                            // headers against it.
                            theId = dt;
                            childs.Add(dateEntries[dateEntries.FindIndex(findMenuItem)].Header.ToString(), subEntries);
                            mi.ItemsSource = childs[mi.Header.ToString()].ToList();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Predicate for List.FindIndex that matches the header equal to theId.
        /// </summary>
        private bool findMenuItem(MenuItem mi)
        {
            return mi.Header.ToString() == theId;
        }

        /// <summary>
        /// The stored count comes from entrylist or nullentrylist (the null list wins if both hold
        /// the text), and the old record is removed before the entry is placed again.
        /// </summary>
        private void updateEntry(MenuItem mi ,bool clicked) {        
            int nr = 0;
            if (entrylist.ContainsKey(mi.Header.ToString()))
            {
                nr = entrylist[mi.Header.ToString()].Nummer;
                entrylist.Remove(mi.Header.ToString());
            }
            if (nullentrylist.ContainsKey(mi.Header.ToString()))
            {
                nr = nullentrylist[mi.Header.ToString()].Nummer;
                nullentrylist.Remove(mi.Header.ToString());
            }

            // The last header is today's once addentry or count has run.
            DateTime d = lastHeaderDate();

            // Only an unclicked zero-count entry returns to the null list; entrylist.Add cannot
            // meet a duplicate since the key was removed above.
            if (nr == 0 && !clicked)
            {
                addNullentry(new Entry(d, mi, nr));
            }
            else
            {
                entrylist.Add(mi.Header.ToString(), new Entry(d, mi, nr));
            }
        }

        /// <summary>
        /// Registers the last item in subEntries, so callers add the item there first; nothing
        /// happens if entrylist already has its text. The date comes from the last date header, and
        /// a zero count goes to the null list.
        /// </summary>
        private void makeEntry(int nr)
        {
            if (!entrylist.ContainsKey(subEntries[subEntries.Count - 1].Header.ToString()))
            {
                DateTime d = lastHeaderDate();

                if (nr == 0)
                {
                    addNullentry(new Entry(d, subEntries[subEntries.Count - 1], nr));
                    return;
                }

                entrylist.Add(subEntries[subEntries.Count - 1].Header.ToString(), new Entry(d, subEntries[subEntries.Count - 1], nr));
            }
        }

        /// <summary>
        /// Adds only unseen texts, but always has App.MainMenu rebuild the null menu, even when
        /// nothing was added.
        /// </summary>
        private void addNullentry(Entry e)
        {
            if (!nullentrylist.ContainsKey(e.Menuitem.Header.ToString()))
            {
                nullentrylist.Add(e.Menuitem.Header.ToString(), e );
            }
            // rebuild the nullmenu
            App.MainMenu.updatenullmenu();
        }

        /// <summary>
        /// Today's header, built the same way loadentries builds headers, so text comparisons can
        /// find it.
        /// </summary>
        private string todayHeader()
        {
            string dt = "[" + DateTime.Now.ToString("yyyy-MM-dd") + "]";
            if (App.withdays)
            {
                dt = withdays(dt);
            }
            return dt;
        }

        /// <summary>
        /// The date of the last header: its first ten characters without the bracket, so
        /// "2014-09-15 Mo" and "[2014-09-15]" both give 2014-09-15.
        /// </summary>
        private DateTime lastHeaderDate()
        {
            return DateTime.Parse(dateEntries[dateEntries.Count - 1].Header.ToString().TrimStart('[').Substring(0, 10));
        }

        /// <summary>
        /// Turns "[2014-09-15]" into "2014-09-15 Mo": the brackets are stripped, the date parsed in
        /// the current culture, the first two letters of its weekday name appended, and the
        /// rebracketed text unwrapped again. Saveall cuts three characters, relying on this length,
        /// and the date parsing here takes the first ten.
        /// </summary>
        private string withdays(string s)
        {
            s = s.Substring(1, s.Length - 2);
            DateTime d = DateTime.Parse(s,CultureInfo.CurrentCulture);
            s = "[" + s + " " + d.ToString("dddd").Substring(0,2) + "]";
            s = s.Substring(1, s.Length - 2);
            return s;
        }

        #region fillHistory
        /// <summary>
        /// Header searched for by findMenuItem; addentry sets it just before FindIndex.
        /// </summary>
        private String theId = null;
        /// <summary>
        /// Reads the file again and maps each entry text to the date of the section it first
        /// appears in; later duplicates and count lines are ignored, and errors are only logged.
        /// </summary>
        public void fillHistory()
        {
            try
            {
                using (StreamReader sr = File.OpenText(historyfile.path))
                {
                    string s = null;
                    // calendar date of the current entry, stored with each item in the hashlist
                    string lastdate = null;

                    while ((s = sr.ReadLine()) != null)
                    {
                        // remember the date of the following items
                        if (s.StartsWith("["))
                        {
                            // Strips the brackets, so lastdate holds the raw section text.
                            lastdate = s.Substring(1, s.Length - 2);
                        }
                        // add to hashlist
                        else if (!s.StartsWith("|") && !hashlist.Contains(s))
                        {
                            hashlist.Add(s, lastdate);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                App.logError("IDX5: " + e.Message);
            }
        }

        /// <summary>
        /// Reports whether the text was already known and in both cases records today's date for
        /// it; Hashtable.Add throws on an existing key, hence the removal first.
        /// </summary>
        private bool chkEntry(string s)
        {
            if (hashlist.Contains(s))
            {
                hashlist.Remove(s);
                hashlist.Add(s, DateTime.Now.ToString("yyyy-MM-dd"));
                return true;
            }
            else
            {
                hashlist.Add(s, DateTime.Now.ToString("yyyy-MM-dd"));
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Storing helper class.
        /// </summary>
        public class Entry
        {
            /// <summary>
            /// Section date when loaded; count sets it to the moment of use.
            /// </summary>
            public DateTime Datum { get; set; }
            public MenuItem Menuitem { get; set; }
            /// <summary>
            /// Reuse count; zero marks a null entry.
            /// </summary>
            public int Nummer { get; set; }
            public Entry() { }
            public Entry(DateTime datum, MenuItem item, int number)
            {
                this.Datum = datum;
                this.Menuitem = item;
                this.Nummer = number;
            }
        }
    }
}

/*
 * Holds one album's editable settings: text fields that start from a looked-up resource string, a
 * rating kept within 1 to 9, and privacy and lock flags with matching display labels. Dates are
 * kept as text: the write-only ...Text setters format a DateTime with DateFormat, and CreatedDate
 * and ModifiedDate parse that text back through PhotoImporter.ParseDate. When parsing gives
 * MinValue, the current time is returned instead.
 */
using System;
using System.Windows.Forms;
using GalriLix;

namespace PritaVan
{
  class AlbumOptions
  {
    private int position = 0;
    private bool isPrivate;
    private bool isLocked = false;
    /// <summary>
    /// Static and shared by all instances, so both date fields are written in the same format that
    /// the getters later parse.
    /// </summary>
    private static readonly string DateFormat = ResourceStrings.LookupString(13244);
    /// <summary>
    /// Both date texts start as the same resource string as the text fields, so an unset date reads
    /// as whatever ParseDate makes of it.
    /// </summary>
    private string createdDateText = ResourceStrings.LookupString(13189);
    private string modifiedDateText = ResourceStrings.LookupString(13189);
    private string caption = ResourceStrings.LookupString(13189);
    private string subtitle = ResourceStrings.LookupString(13189);
    private string notes = ResourceStrings.LookupString(13189);
    private string author = ResourceStrings.LookupString(13189);
    private string category = ResourceStrings.LookupString(13189);

    private string key = ResourceStrings.LookupString(6216);
    private int rating = 1;

    internal AlbumOptions()
    {
    }

    internal string Caption
    {
      get { return caption; }
      set { caption = value; }
    }

    internal System.DateTime CreatedDateText
    {
      // Formatting happens at once, so any part of the DateTime that DateFormat leaves out is
      // lost.
      set { createdDateText = value.ToString(DateFormat); }
    }

    internal System.DateTime CreatedDate
    {
      get
      {
        System.DateTime result = PhotoImporter.ParseDate(createdDateText);
        // MinValue stands for "no date"; Now is read again on every get, so two reads of an unset
        // date can differ.
        if (result == System.DateTime.MinValue) { result = System.DateTime.Now; }
        return result;
      }
    }

    internal System.DateTime ModifiedDateText
    {
      set { modifiedDateText = value.ToString(DateFormat); }
    }

    internal System.DateTime ModifiedDate
    {
      get
      {
        System.DateTime result = PhotoImporter.ParseDate(modifiedDateText);
        if (result == System.DateTime.MinValue) { result = System.DateTime.Now; }
        return result;
      }
    }

    internal string Subtitle
    {
      get { return subtitle; }
      set { subtitle = value; }
    }

    internal string Notes
    {
      get { return notes; }
      set { notes = value; }
    }

    internal string Author
    {
      get { return author; }
      set { author = value; }
    }

    internal string Category
    {
      get { return category; }
      set { category = value; }
    }

    internal int Rating
    {
      get { return rating; }
      set
      {
        // Out-of-range values reset to 1 rather than to the nearest bound: 12 gives 1, 0 gives 1,
        // 5 stays 5.
        int result = 1;
        if ((value >= 1) && (value <= 9))
        {
          result = value;
        }
        rating = result;
      }
    }

    internal int Position
    {
      get { return position; }
      // No range check; starts at 0.
      set { position = value; }
    }

    internal bool IsPrivate
    {
      get { return isPrivate; }
      set { isPrivate = value; }
    }

    internal string VisibilityLabel
    {
      // Labels are looked up again on every read.
      get { return ((isPrivate) ? ResourceStrings.LookupString(13209) : ResourceStrings.LookupString(12896)); }
    }

    internal string StatusLabel
    {
      get { string result = ((isPrivate) ? ResourceStrings.LookupString(13205) : ResourceStrings.LookupString(13203)); return result; }
    }

    internal bool IsLocked
    {
      get { return isLocked; }
      set { isLocked = value; }
    }

    internal string LockLabel
    {
      // The unlocked label uses the same resource id as the key's default value.
      get { string result = ((isLocked) ? ResourceStrings.LookupString(13199) : ResourceStrings.LookupString(6216)); return result; }
    }

    internal string LockSymbol
    {
      get { return ((isLocked) ? ResourceStrings.LookupString(13189) : ResourceStrings.LookupString(13197)); }
    }

    internal string Key
    {
      get { return key; }
      set { key = value; }
    }
  }
}

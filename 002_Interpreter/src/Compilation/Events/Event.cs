/*
 * Base for compiler events such as warnings: each event may carry a TextFileInterval locating it
 * in a source file, plus a list of detail objects. Subclasses override GetMessage and pass their
 * text through InsertDetails, which fills in the details in the order they were added. CompareTo
 * lets a list of events be sorted by file and then by start line.
 */
using Common;
using Common.Documents;
using System;
using System.Collections.Generic;

namespace Interpreter.Compilation.Events
{
	public abstract class Event : IComparable
	{
		protected TextFileInterval textInterval;
		private List<object> details;

		public Event()
		{
			this.details = new List<object>();
		}

		public TextFileInterval TextInterval
		{
			get
			{
				return this.textInterval;
			}
			set
			{
				this.textInterval = value;
			}
		}

		/// <summary>
		/// A path only counts when there is a non-empty interval, so an event with an empty
		/// interval reports no path even if that interval names one.
		/// </summary>
		public bool HasPath()
		{
			return this.HasLocation() && this.textInterval.Path != null;
		}

		public bool HasLocation()
		{
			return this.textInterval != null && !this.textInterval.IsEmpty;
		}

		public void AddDetail(object detail)
		{
			this.details.Add(detail);
		}

		public List<object> Details
		{
			get
			{
				return this.details;
			}
		}

		public virtual string GetMessage()
		{
			return "Event";
		}

		/// <summary>
		/// With no details the text comes back untouched, braces included; otherwise details fill
		/// {0}, {1}... in order, e.g. "Unknown {0}" with detail "x" gives "Unknown x", and an index
		/// past the detail count makes string.Format throw FormatException.
		/// </summary>
		protected string InsertDetails(string text)
		{
			if (this.details.Count > 0)
			{
				var args = new object[this.details.Count];
				for (var i = 0; i < args.Length; i++)
				{
					args[i] = this.details[i];
				}
				text = string.Format(text, args);
			}
			return text;
		}

		/// <summary>
		/// Events with no interval or no path sort first, then events sort by path. Within one path,
		/// events without a location come first, then events sort by start line. Any exception
		/// makes the pair compare equal.
		/// </summary>
		public int CompareTo(object obj)
		{
			try
			{
				if (obj is Event)
				{
					var that = (Event)obj;
					if (this.textInterval == null || that.textInterval == null)
					{
						// Both null gives 0 - 0 = 0, only this null gives 0 - 1 = -1, only that
						// null gives 1 - 0 = 1.
						return (this.textInterval == null ? 0 : 1) - (that.textInterval == null ? 0 : 1);
					}
					if (this.textInterval.Path == null && that.textInterval.Path != null)
					{
						return -1;
					}
					if (this.textInterval.Path != null && that.textInterval.Path == null)
					{
						return 1;
					}
					if (this.textInterval.Path == that.textInterval.Path)
					{
						if (this.textInterval.IsEmpty && !that.textInterval.IsEmpty)
						{
							return -1;
						}
						if (!this.textInterval.IsEmpty && that.textInterval.IsEmpty)
						{
							return 1;
						}
						if (this.textInterval.IsEmpty && that.textInterval.IsEmpty)
						{
							return 0;
						}
						return this.textInterval.Start.Line.CompareTo(that.textInterval.Start.Line);
					}
					else
					{
						return this.textInterval.Path.CompareTo(that.textInterval.Path);
					}
				}
				else
				{
					// A non-Event argument makes this event sort first.
					return -1;
				}
			}
			catch
			{
				return 0;
			}
		}
	}
}

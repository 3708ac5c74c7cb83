using System;
using System.Collections;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NorthwindDA;

// The windows share one X display and one thread at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	static class Fixtures
	{
		static string connectionString;

		/// <summary>
		/// Starts the SQL Server stand-in once, on a free port, and points the Test program's
		/// ConnectionString setting at it.
		/// </summary>
		public static string ConnectionString
		{
			get
			{
				if (connectionString == null)
				{
					SqlServer.TdsServer server = new SqlServer.TdsServer(0);
					server.Start();
					connectionString = "Data Source=127.0.0.1," + server.Port + ";Initial Catalog=Northwind;User ID=northwind;Password=northwind;Connect Timeout=5";
					// Mono keeps the application's configuration in its ClientConfigurationSystem.
					object system = typeof(ConfigurationManager).GetProperty("ConfigurationSystem", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null, null);
					Configuration config = (Configuration)system.GetType().GetProperty("Configuration", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(system, null);
					config.AppSettings.Settings["ConnectionString"].Value = connectionString;
				}
				return connectionString;
			}
		}

		public static Northwind Northwind()
		{
			Northwind northwind = new Northwind();
			northwind.ConnectionString = ConnectionString;
			return northwind;
		}

		public static T Get<T>(object owner, string field)
		{
			return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
		}

		public static void Click(object form, string button)
		{
			Get<Button>(form, button).PerformClick();
		}

		public static string[] Items(object form, string list)
		{
			object control = Get<Control>(form, list);
			IList items = control is ListBox ? (IList)((ListBox)control).Items : ((ComboBox)control).Items;
			return items.Cast<object>().Select(i => i.ToString()).ToArray();
		}

		/// <summary>Answers the next file dialog with the path, as a person typing it and pressing Open.</summary>
		public static void AnswerFileDialog(string path)
		{
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
				if (dialog == null)
				{
					return;
				}
				timer.Stop();
				Control[] controls = All(dialog).ToArray();
				controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
				controls.OfType<Button>().First(b => b.Text.Replace("&", "") == "Open").PerformClick();
			};
			timer.Start();
		}

		static System.Collections.Generic.IEnumerable<Control> All(Control parent)
		{
			foreach (Control c in parent.Controls)
			{
				yield return c;
				foreach (Control d in All(c))
				{
					yield return d;
				}
			}
		}

		/// <summary>A copy of one of the Test program's templates, under a new temp name.</summary>
		public static string TemplateCopy(string extension)
		{
			string copy = Path.GetTempFileName() + extension;
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates", "Order.xml"), copy, true);
			return copy;
		}

		/// <summary>The newest temp file with this ending written since the given time.</summary>
		public static string NewestTemp(string ending, DateTime since)
		{
			return new DirectoryInfo(Path.GetTempPath()).GetFiles("*" + ending)
				.Where(f => f.LastWriteTime >= since).OrderBy(f => f.LastWriteTime).Last().FullName;
		}
	}
}

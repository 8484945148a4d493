using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FENLEREN.Data;
using FENLEREN.Infra.Common.Security;
using FENLEREN.Security.WinUI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FENLEREN.Security.Tests
{
	/// <summary>Drives the forms: their private members, and the windows an action opens.</summary>
	static class UI
	{
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

		public static T Get<T>(object target, string name)
		{
			for (Type type = target.GetType(); ; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, Members);
				if (field != null)
					return (T) field.GetValue(target);
			}
		}

		public static object Call(object target, string name, params object[] args)
		{
			return target.GetType().GetMethod(name, Members).Invoke(target, args);
		}

		/// <summary>
		/// Runs the action; the newest window it has open, dialog or message, goes to the next
		/// answer, which closes it or opens another. Every answer must be used.
		/// </summary>
		public static void Run(Action action, params Action<Form>[] answers)
		{
			Queue<Action<Form>> queue = new Queue<Action<Form>>(answers);
			// Windows open before the action, and those whose answer is still running, are passed over.
			HashSet<Form> passed = new HashSet<Form>(Application.OpenForms.Cast<Form>());
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && !passed.Contains(f));
				if (form != null && queue.Count > 0)
				{
					passed.Add(form);
					Action<Form> answer = queue.Dequeue();
					// Answered from the window's own loop, since a timer does not tick again inside its own tick.
					form.BeginInvoke((MethodInvoker) delegate
					{
						answer(form);
						passed.Remove(form);
					});
				}
			};
			timer.Start();
			try
			{
				action();
			}
			finally
			{
				timer.Dispose();
			}
			Assert.Empty(queue);
		}

		public static Action<Form> Answer(DialogResult result)
		{
			return form => form.DialogResult = result;
		}

		/// <summary>Fills the dialog's text boxes, name by value, and presses OK.</summary>
		public static Action<Form> Fill(params string[] namesAndValues)
		{
			return form =>
			{
				for (int i = 0; i < namesAndValues.Length; i += 2)
					Get<Control>(form, namesAndValues[i]).Text = namesAndValues[i + 1];
				Get<Button>(form, "btnOk").PerformClick();
			};
		}

		/// <summary>The main window as Program opens it for ADMIN, shown, with the tree focused.</summary>
		public static MainForm Main()
		{
			Assert.True(SecurityContext.Login("ADMIN", ""));
			MainForm form = new MainForm();
			form.Show();
			form.ActiveControl = Get<TreeView>(form, "tvwMain");
			return form;
		}

		/// <summary>The root's group at the index (permissions, users, groups), expanded so its children are loaded.</summary>
		public static TreeNode Group(MainForm form, int index)
		{
			TreeNode group = Get<TreeView>(form, "tvwMain").Nodes[0].Nodes[index];
			group.Expand();
			return group;
		}

		public static TreeNode Node(TreeNodeCollection nodes, string text)
		{
			return nodes.Cast<TreeNode>().Single(node => node.Text == text);
		}

		/// <summary>Selects the node as a click does and lists it.</summary>
		public static void Click(MainForm form, TreeNode node)
		{
			Get<TreeView>(form, "tvwMain").SelectedNode = node;
			Call(form, "tvwMain_Click", form, EventArgs.Empty);
		}

		public static string[] List(Form form)
		{
			return Get<ListView>(form, "lvwMain").Items.Cast<ListViewItem>().Select(item => item.Text).ToArray();
		}

		public static string NewName()
		{
			return "T" + Guid.NewGuid().ToString("N").Substring(0, 12);
		}

		/// <summary>Runs SQL with values @p0, @p1, ... and returns the first value it gives back.</summary>
		public static object Sql(string sql, params object[] values)
		{
			System.Data.DataTable result = DataAccess.Query(sql, values);
			return result.Rows.Count > 0 ? result.Rows[0][0] : null;
		}
	}
}

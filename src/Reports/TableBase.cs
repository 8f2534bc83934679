/*
 * Base for the report table views. It gives them request events that subclasses fire through
 * null-checked helpers, an OperationManager that the host assigns and subclasses read, and F1
 * help. Subclasses set m_HelpTopic to choose the topic that F1 or the more-info button opens.
 */
namespace BelveNex.SMC.GUI.Reports
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;

	using DevExpress.Xpf.Grid;

	using BelveNex.SMC.GUI.Constructs;
	using BelveNex.SMC.GUI.Utilities;
	using BelveNex.Resources.SMC;
	using BelveNex.Utilities.v11;

	public abstract class TableBase : UserControl
	{
		#region Delegates
		public delegate void ReloadTableViewDelegate();
		public delegate void StopTableViewLoadingDelegate();
		public delegate void LoadDetailTableViewDelegate(String id, String name, Boolean isGroup);
		public delegate void ReloadRepositoryTreeViewDelegate();
		#endregion Delegates

		#region Events
		public event ReloadTableViewDelegate ReloadTableView;
		/// <summary>
		/// Each Raise helper does nothing when no handler is attached.
		/// </summary>
		protected void RaiseReloadTableView()
		{
			if (ReloadTableView != null) ReloadTableView();
		}
		public event StopTableViewLoadingDelegate StopTableViewLoading;
		protected void RaiseStopTableViewLoading()
		{
			if (StopTableViewLoading != null) StopTableViewLoading();
		}
		public event LoadDetailTableViewDelegate LoadDetailTableView;
		protected void RaiseLoadDetailTableView(String id, String name, Boolean isGroup)
		{
			if (LoadDetailTableView != null) LoadDetailTableView(id, name, isGroup);
		}
		public event ReloadRepositoryTreeViewDelegate ReloadRepositoryTreeView;
		protected void RaiseReloadRepositoryTreeView()
		{
			if (ReloadRepositoryTreeView != null) ReloadRepositoryTreeView();
		}
		#endregion Events

		#region Protected fields
		/// <summary>
		/// One second short of a full day.
		/// </summary>
		protected readonly TimeSpan m_Daylength = new TimeSpan(23, 59, 59);
		protected HelpTopics m_HelpTopic = HelpTopics.TOC;
		#endregion Protected fields

		#region Public fields
		/// <summary>
		/// Anyone can set it, but only subclasses can read it, so the host must assign it before a
		/// subclass reads preferences through it.
		/// </summary>
		public IOperationManager OperationManager
		{
			protected get;
			set;
		}
		#endregion Public fields

		#region Constructor
		public TableBase()
		{
			PreviewKeyDown += TableBase_PreviewKeyDown;
		}
		#endregion Constructor

		#region Event handlers
		/// <summary>
		/// PreviewKeyDown runs before child controls see the key, so F1 opens help wherever focus
		/// is inside the view, and Handled stops further routing.
		/// </summary>
		void TableBase_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.F1)
			{
				btnMoreInfo_Clicked(this, e);
				e.Handled = true;
			}
		}

		/// <summary>
		/// Any exception raised while opening help goes to ExceptionManager instead of propagating.
		/// </summary>
		protected void btnMoreInfo_Clicked(object sender, RoutedEventArgs e)
		{
			try
			{
				LaunchHelp();
			}
			catch (Exception ex)
			{
                ExceptionManager.HandleException("Belvenex Management Console 2022", ex);
            }
		}
		#endregion Event handlers

		#region Help methods
		public void LaunchHelp()
		{
            HelpManager.OpenTopic(m_HelpTopic);
		}
		#endregion Help methods
	}
}

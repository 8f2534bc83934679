/*
 * Base class for property-list controls that turns a double-click or Enter on the single selected
 * row into a call to the overridable HandleDoubleClick. It also clears the selection when a click
 * lands outside the selected row. Subclasses override ShowDetailProperty and HandleDoubleClick,
 * whose defaults here do nothing. Exceptions raised in the three handlers go to
 * ExceptionManager.HandleException instead of propagating.
 */
using System;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows;

namespace BelveNex.SMC.GUI
{
	public class PropertyListUCBase : PropertyUCBase
	{
		#region Members

		/// <summary>
		/// True only while HandleDoubleClick runs from the double-click handler, so MouseUp skips
		/// deselection only if it is raised during that call.
		/// </summary>
		private bool m_IsDoubleClick;

		#endregion

		#region Methods

		/// <summary>
		/// This Method shows a construct detail property.
		/// </summary>
		/// <param name="DetailProperty">The property to show</param>
		public virtual void ShowDetailProperty( BelvenexDetailProperties DetailProperty )
		{
		}

		protected virtual void HandleDoubleClick()
		{
		}

		protected virtual void HandleKeyDown()
		{
		}

		#endregion

		#region Mouse Events

		protected void listProperties_KeyDown( object sender, KeyEventArgs e )
		{
			try
			{
				switch( e.Key )
				{
					// Enter is treated like a double-click and marked handled so the key goes no
					// further; other keys are ignored.
					case Key.Enter:
                        {
                            HandleDoubleClick();
                            e.Handled = true;
                            break;
                        }
				}
			}
			catch( Exception ex )
			{
				BelveNex.Utilities.v11.ExceptionManager.HandleException( "Belvenex Management Console 2022", ex );
			}
		}

		/// <summary>
		/// Occurs when they double click the list of properties.
		/// </summary>
		protected void listProperties_DoubleClick( object sender, MouseButtonEventArgs e )
		{
			try
			{
				// Only left-button double-clicks count, and only while exactly one row is
				// selected.
				if( e.LeftButton == MouseButtonState.Pressed )
				{
					System.Windows.Controls.ListView listView = (System.Windows.Controls.ListView)sender;
					if( listView.SelectedItems.Count == 1 )
					{
						var item = e.MouseDevice.DirectlyOver as UIElement;

						//only handle the double click when the mouse is over the selected item
						if( item != null )
						{
							// ContainerFromIndex can return null when no container has been
							// generated for the row, and then nothing happens.
							ListViewItem selectedContainer = (ListViewItem)listView.ItemContainerGenerator.ContainerFromIndex( listView.SelectedIndex );
							if( selectedContainer != null && item.IsDescendantOf( selectedContainer ) )
							{
								m_IsDoubleClick = true;
								HandleDoubleClick();
								m_IsDoubleClick = false;
							}
						}
					}
				}
			}
			catch( Exception ex )
			{
				BelveNex.Utilities.v11.ExceptionManager.HandleException( "Belvenex Management Console 2022", ex );
			}
		}

		protected void listProperties_MouseUp( object sender, MouseButtonEventArgs e )
		{
			if( m_IsDoubleClick == false )
			{
				try
				{
					ListView listView = (System.Windows.Controls.ListView)sender;
					if( listView.SelectedItems.Count > 0 )
					{
						// A null DirectlyOver leaves the selection unchanged.
						var item = e.MouseDevice.DirectlyOver as UIElement;

						//this is a click outside the selected item, so forcefully un-select the item. 
						if( item != null )
						{
							ListViewItem selectedContainer = (ListViewItem)listView.ItemContainerGenerator.ContainerFromIndex( listView.SelectedIndex );
							// A null container or a pointer outside it sets SelectedIndex to -1,
							// clearing the selection; clicks on the selected row keep it.
							if( selectedContainer == null || !item.IsDescendantOf( selectedContainer ) )
							{
								listView.SelectedIndex = -1;
							}
						}
					}
				}
				catch( Exception ex )
				{
					BelveNex.Utilities.v11.ExceptionManager.HandleException( "Belvenex Management Console 2022", ex );
				}
			}
		}

		#endregion
	}
}

using System;
using torneTec.Common.Automation;
using torneTec.Common.Automation.Implementation;
using torneTec.Common.MeasurementConfiguration;
using torneTec.MeasurementConfiguration.Manager.DataLogging;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;
using System.Collections;
using System.Linq;
using System.Runtime.InteropServices;

namespace torneTec.MeasurementConfiguration.Manager.Automation
{
	/// <summary>
	/// Automation facade for the <see cref="Rasters"/> object.
	/// </summary>
	[ComVisible( true )]
	[ComDefaultInterface( typeof( ToolAutomation.ControlDeskNG.IXaDataLoggerRasters ) )]
	public class DataLoggerRastersAutomation : ToolAutomation.ControlDeskNG.IXaDataLoggerRasters, IInternalObjectProvider, IXaDataLoggerRastersInternal
	{
		/// <summary>
		/// Every explicit interface member below checks this invoker first. When called from
		/// another thread, it re-enters the same member through the invoker, so the owner is only
		/// touched on the invoker's thread.
		/// </summary>
		private readonly STAInvoker m_STAInvoker = new STAInvoker();

		/// <summary>
		/// Gets the amount of contained raster groups and triggered rasters.
		/// </summary>
		int ToolAutomation.ControlDeskNG.IXaDataLoggerRasters.Count
		{
			get
			{
				if ( m_STAInvoker.InvokeRequired )
				{
					STAInvoker.STACallWrapper<Int32> stacall = new STAInvoker.STACallWrapper<Int32>( () => ( ( ToolAutomation.ControlDeskNG.IXaDataLoggerRasters ) this ).Count );
					return m_STAInvoker.Call( stacall );
				}

				// The using block ends the flag's scope even when the invalid-object exception
				// below is thrown.
				using ( new AutomationFlag( true ) )
				{
					if ( this.IsValid )
					{
						return ( ( ToolAutomation.ControlDeskNG.Internal.IXaDataLoggerRastersInternal ) this ).Count;
					}

					// The owner is null after its Disposing event, so late COM callers get this
					// exception instead of a null dereference.
					throw new System.Runtime.InteropServices.COMException( "Object is invalid." );
				}
			}
		}

		/// <summary>
		/// The default raster.
		/// This is null if no default raster exists!
		/// </summary>
		object ToolAutomation.ControlDeskNG.IXaDataLoggerRasters.DefaultRaster
		{
			get
			{
				if ( m_STAInvoker.InvokeRequired )
				{
					STAInvoker.STACallWrapper<System.Object> stacall = new STAInvoker.STACallWrapper<System.Object>( () => ( ( ToolAutomation.ControlDeskNG.IXaDataLoggerRasters ) this ).DefaultRaster );
					return m_STAInvoker.Call( stacall );
				}

				using ( new AutomationFlag( true ) )
				{
					if ( this.IsValid )
					{
						return ( ( ToolAutomation.ControlDeskNG.Internal.IXaDataLoggerRastersInternal ) this ).DefaultRaster;
					}

					throw new System.Runtime.InteropServices.COMException( "Object is invalid." );
				}
			}
		}

		/// <summary>
		/// Returns whether an element with the specified name, e.g. raster group name or triggered raster display name,
		/// is present in the collection.
		/// </summary>
		bool ToolAutomation.ControlDeskNG.IXaDataLoggerRasters.Contains( Object Raster )
		{
			if ( m_STAInvoker.InvokeRequired )
			{
				STAInvoker.STACallWrapper<System.Boolean, Object> stacall = new STAInvoker.STACallWrapper<System.Boolean, System.Object>( ( ( ToolAutomation.ControlDeskNG.IXaDataLoggerRasters ) this ).Contains );
				return m_STAInvoker.Call( stacall, Raster );
			}

			using ( new AutomationFlag( true ) )
			{
				if ( this.IsValid )
				{
					return ( ( ToolAutomation.ControlDeskNG.Internal.IXaDataLoggerRastersInternal ) this ).Contains( Raster );
				}

				throw new System.Runtime.InteropServices.COMException( "Object is invalid." );
			}
		}

		/// <summary>
		/// Returns the IXaTriggeredRasterGroupGroup interface of each contained raster group
		/// and each of the subordinate <see cref="IXaTriggeredRasterGroupRaster"/> instance of the raster group
		/// and the IXaADataLoggerAdditionalRaster interface of each additional raster.
		/// </summary>
		IEnumerator ToolAutomation.ControlDeskNG.IXaDataLoggerRasters.GetEnumerator()
		{
			if ( m_STAInvoker.InvokeRequired )
			{
				STAInvoker.STACallWrapper<System.Collections.IEnumerator> stacall = new STAInvoker.STACallWrapper<System.Collections.IEnumerator>( ( ( ToolAutomation.ControlDeskNG.IXaDataLoggerRasters ) this ).GetEnumerator );
				return m_STAInvoker.Call( stacall );
			}

			using ( new AutomationFlag( true ) )
			{
				if ( this.IsValid )
				{
					return ( ( ToolAutomation.ControlDeskNG.Internal.IXaDataLoggerRastersInternal ) this ).GetEnumerator();
				}

				throw new System.Runtime.InteropServices.COMException( "Object is invalid." );
			}
		}

		/// <summary>
		/// Returns the contained raster or the additional raster with the specified name, e.g. raster group name,
		/// triggered raster display name, or additional raster name.
		/// Additionally, the name „DefaultRaster“ is available which returns the default raster.
		/// </summary>
		object ToolAutomation.ControlDeskNG.IXaDataLoggerRasters.Item( object Raster )
		{
			if ( m_STAInvoker.InvokeRequired )
			{
				STAInvoker.STACallWrapper<System.Object, System.Object> stacall = new STAInvoker.STACallWrapper<System.Object, System.Object>( ( ( ToolAutomation.ControlDeskNG.IXaDataLoggerRasters ) this ).Item );
				return m_STAInvoker.Call( stacall, Raster );
			}

			using ( new AutomationFlag( true ) )
			{
				if ( this.IsValid )
				{
					return ( ( ToolAutomation.ControlDeskNG.Internal.IXaDataLoggerRastersInternal ) this ).Item( Raster );
				}

				throw new System.Runtime.InteropServices.COMException( "Object is invalid." );
			}
		}

        /// <summary>
        /// Becomes false for good once Owner_Disposing has run, since nothing here assigns Owner
        /// again.
        /// </summary>
        private bool IsValid
        {
			get { return Owner != null; }
        }

		#region IInternalObjectProvider Members

		private void EstablishDisposingHandling()
		{
			if ( Owner != null )
			{
				if ( Owner != null )
				{
					( ( IDisposingProvider ) Owner ).Disposing += Owner_Disposing;
				}
			}
		}

		/// <summary>
		/// Detaches before clearing Owner, because afterwards the cast would have no instance to
		/// detach from.
		/// </summary>
		private void Owner_Disposing( object sender, EventArgs e )
		{
			( ( IDisposingProvider ) Owner ).Disposing -= Owner_Disposing;

			Owner = null;
		}

		object IInternalObjectProvider.InternalObject => Owner;

		#endregion

		/// <summary>
		/// The registered and initialized instance.
		/// </summary>
		Rasters Owner { get; set; }

		/// <summary>
		/// Initializes an instance.
		/// </summary>
		internal DataLoggerRastersAutomation( Rasters owner )
		{
			// Owner must be set before the subscription reads it. A null owner means no
			// subscription and an object that is invalid from the start.
			Owner = owner;
			EstablishDisposingHandling();
		}

		/// <summary>
		/// Returns whether an element with the specified name, e.g. raster group name or triggered raster display name,
		/// is present in the collection.
		/// </summary>
		public Boolean Contains( Object raster )
		{
			Boolean contains = false;
			// Only strings are compared, by exact case-sensitive name. Any other argument,
			// including null, yields false.
			if ( raster is String )
			{
				contains = Owner.FirstOrDefault<IRasterInternal>( p => p.Name == ( String ) raster ) != null;
			}

			return contains;
		}

		/// <summary>
		/// Gets the amount of contained raster groups and triggered rasters.
		/// </summary>
		public Int32 Count => Owner.Count;


		/// <summary>
		/// Returns the IXaTriggeredRasterGroupGroup interface of each contained raster group
		/// and each of the subordinate <see cref="IXaTriggeredRasterGroupRaster"/> instance of the raster group
		/// and the IXaADataLoggerAdditionalRaster interface of each additional raster.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return new AutomationEnumerator( Owner, obj => CreateRasterAutomation( obj as IRasterInternal ) );
		}

		/// <summary>
		/// The combined check must stay first, because an additional raster that is also triggered
		/// would otherwise match the plain triggered branch. An item matching no branch, or null,
		/// yields null.
		/// </summary>
		private object CreateRasterAutomation( IRasterInternal item )
		{
			Object automationObject = null;
			if ( item is IAdditionalRaster && item is ITriggeredRaster )
			{
				automationObject = new DataLoggerAdditionalRasterAutomation( ( IAdditionalRaster ) item );
			}
			else if ( item is ITriggeredRaster )
			{
				automationObject = new DataLoggerRasterAutomation( ( ITriggeredRaster ) item );
			}
			else if ( item is Raster || item is RasterGroup )
			{
				automationObject = new RasterAutomation( item );
			}
			return automationObject;
		}

		/// <summary>
		/// Returns the contained raster or the additional raster with the specified name, e.g. raster group name,
		/// triggered raster display name, or additional raster name.
		/// Additionally, the name „DefaultRaster“ is available which returns the default raster.
		/// </summary>
		public Object Item( Object raster )
		{
			try
			{
				if ( raster is String )
				{
					// The reserved name applies only when no element is really named
					// "DefaultRaster". A real element of that name wins, and with no default
					// raster the result is null.
					if ( ( String ) raster == "DefaultRaster" && !Contains( raster ) )
					{
						return DefaultRaster;
					}
					// First throws when no name matches. That exception is a SystemException, so
					// it surfaces as ArgumentException.
					return CreateRasterAutomation( Owner.First<IRasterInternal>( r => r.Name == ( String ) raster ) );
				}

				// Convert.ToInt32 rounds to even, so 2.5 gives index 2 and 3.5 gives 4. A null
				// argument gives index 0.
				int index = Convert.ToInt32( raster );
				return CreateRasterAutomation( Owner[ index ] );
			}
			catch ( System.SystemException )
			{
				throw new System.ArgumentException();
			}
		}

		public Object DefaultRaster
		{
			get
			{
				// The pattern match also discards a null result. If several rasters are flagged,
				// the first in collection order is returned.
				if ( Owner.Cast<IRasterInternal>().FirstOrDefault( r => r.IsDefaultRaster ) is IRasterInternal raster )
				{
					return CreateRasterAutomation( raster );
				}

				return null;
			}
		}
	}
}

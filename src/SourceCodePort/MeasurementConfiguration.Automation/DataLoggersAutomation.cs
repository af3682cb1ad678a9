using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using torneTec.Common.Automation;
using torneTec.Common.Automation.Implementation;
using torneTec.MeasurementConfiguration.Manager.DataLogging;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.ToolAutomation.ControlDeskNG;
using torneTec.ToolAutomation.ControlDeskNG.Internal;

namespace torneTec.MeasurementConfiguration.Manager.Automation
{
	/// <summary>
	/// Implements the IXaDataLoggers automation interface for the data logger system.
	/// </summary>
	/// <remarks>This interface represents a collection of data loggers.</remarks>
	[ComVisible( true )]
	[ComDefaultInterface( typeof( ToolAutomation.ControlDeskNG.IXaDataLoggers ) )]
	public class DataLoggersAutomation : ToolAutomation.ControlDeskNG.IXaDataLoggers, IInternalObjectProvider, IXaDataLoggersInternal
	{
		/// <summary>
		/// Same rule as the other automation members: each explicit member re-enters itself through
		/// this invoker when called off its thread.
		/// </summary>
		private readonly STAInvoker m_STAInvoker = new STAInvoker();

		/// <summary>
		/// Gets the number of data loggers in the collection.
		/// </summary>
		Int32 ToolAutomation.ControlDeskNG.IXaDataLoggers.Count
		{
			get
			{
				if ( m_STAInvoker.InvokeRequired )
				{
					STAInvoker.STACallWrapper<Int32> stacall = new STAInvoker.STACallWrapper<Int32>( () => ( ( ToolAutomation.ControlDeskNG.IXaDataLoggers ) this ).Count );
					return m_STAInvoker.Call( stacall );
				}

				using ( new AutomationFlag( true ) )
				{
					if ( this.IsValid )
					{
						// Counts only entries of type DataLogger, through the OfType filter.
						return ( ( IXaDataLoggersInternal ) this ).Count;
					}

					throw new System.Runtime.InteropServices.COMException( "Object is invalid." );
				}
			}
		}

		/// <summary>
		/// Creates a new data logger with the specified name and appends it to the end of the data logger collection.
		/// </summary>
		ToolAutomation.ControlDeskNG.IXaDataLogger ToolAutomation.ControlDeskNG.IXaDataLoggers.Add( String Name )
		{
			if ( m_STAInvoker.InvokeRequired )
			{
				STAInvoker.STACallWrapper<ToolAutomation.ControlDeskNG.IXaDataLogger, System.String> stacall = new STAInvoker.STACallWrapper<ToolAutomation.ControlDeskNG.IXaDataLogger, System.String>( ( ( ToolAutomation.ControlDeskNG.IXaDataLoggers ) this ).Add );
				return m_STAInvoker.Call( stacall, Name );
			}

			using ( new AutomationFlag( true ) )
			{
				if ( this.IsValid )
				{
					// The cast relies on the internal result also implementing the public
					// IXaDataLogger interface.
					return ( ToolAutomation.ControlDeskNG.IXaDataLogger ) ( ( IXaDataLoggersInternal ) this ).Add( Name );
				}

				throw new System.Runtime.InteropServices.COMException( "Object is invalid." );
			}
		}

		/// <summary>
		/// Returns whether an element with the specified name or a IXaDataLogger interface in ToolAutomation.ControlDeskNG is present in the collection.
		/// </summary>
		Boolean ToolAutomation.ControlDeskNG.IXaDataLoggers.Contains( Object DataLogger )
		{
			if ( m_STAInvoker.InvokeRequired )
			{
				STAInvoker.STACallWrapper<System.Boolean, Object> stacall = new STAInvoker.STACallWrapper<System.Boolean, System.Object>( ( ( ToolAutomation.ControlDeskNG.IXaDataLoggers ) this ).Contains );
				return m_STAInvoker.Call( stacall, DataLogger );
			}

			using ( new AutomationFlag( true ) )
			{
				if ( this.IsValid )
				{
					return ( ( IXaDataLoggersInternal ) this ).Contains( DataLogger );
				}

				throw new System.Runtime.InteropServices.COMException( "Object is invalid." );
			}
		}

		/// <summary>
		/// Returns the data loggers IXaDataLogger interface of each data logger contained in the data logger collection.
		/// </summary>
		/// <returns>Returns an object which implements the IEnumerator interface.</returns>
		IEnumerator ToolAutomation.ControlDeskNG.IXaDataLoggers.GetEnumerator()
		{
			if ( m_STAInvoker.InvokeRequired )
			{
				STAInvoker.STACallWrapper<System.Collections.IEnumerator> stacall = new STAInvoker.STACallWrapper<System.Collections.IEnumerator>( ( ( ToolAutomation.ControlDeskNG.IXaDataLoggers ) this ).GetEnumerator );
				return m_STAInvoker.Call( stacall );
			}

			using ( new AutomationFlag( true ) )
			{
				if ( this.IsValid )
				{
					return ( ( IXaDataLoggersInternal ) this ).GetEnumerator();
				}

				throw new System.Runtime.InteropServices.COMException( "Object is invalid." );
			}
		}

		/// <summary>
		/// Returns the data logger with the specified name, or a IXaDataLogger interface in ToolAutomation.ControlDeskNG.
		/// </summary>
		ToolAutomation.ControlDeskNG.IXaDataLogger ToolAutomation.ControlDeskNG.IXaDataLoggers.Item( Object DataLogger )
		{
			if ( m_STAInvoker.InvokeRequired )
			{
				STAInvoker.STACallWrapper<ToolAutomation.ControlDeskNG.IXaDataLogger, System.Object> stacall = new STAInvoker.STACallWrapper<ToolAutomation.ControlDeskNG.IXaDataLogger, System.Object>( ( ( ToolAutomation.ControlDeskNG.IXaDataLoggers ) this ).Item );
				return m_STAInvoker.Call( stacall, DataLogger );
			}

			using ( new AutomationFlag( true ) )
			{
				if ( this.IsValid )
				{
					return ( ToolAutomation.ControlDeskNG.IXaDataLogger ) ( ( IXaDataLoggersInternal ) this ).Item( DataLogger );
				}

				throw new System.Runtime.InteropServices.COMException( "Object is invalid." );
			}
		}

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
		/// Detaches before clearing Owner. After that, every public member throws "Object is
		/// invalid."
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
		Platform Owner { get; set; }

		/// <summary>
		/// Gets the data loggers of the platform.
		/// </summary>
		private IEnumerable< DataLogger > DataLoggers => Owner.DataLoggers.OfType< DataLogger >();

		/// <summary>
		/// Initializes an instance.
		/// </summary>
		internal DataLoggersAutomation( Platform owner )
		{
			// Owner must be assigned before EstablishDisposingHandling reads it.
			Owner = owner;
			EstablishDisposingHandling();
		}

		/// <summary>
		/// Gets the number of data loggers in the collection.
		/// </summary>
		int IXaDataLoggersInternal.Count => DataLoggers.Count();

		/// <summary>
		/// Returns the data loggers IXaDataLogger interface of each data logger contained in the data logger collection.
		/// </summary>
		/// <returns>Returns an object which implements the IEnumerator interface.</returns>
		IEnumerator IXaDataLoggersInternal.GetEnumerator()
		{
			// Enumerates Owner.DataLoggers without the OfType filter used by Count and Item, so
			// the three agree only while every entry is a DataLogger.
			return new AutomationEnumerator( Owner.DataLoggers, obj => new DataLoggerAutomation( obj as DataLogger ) );
		}

		/// <summary>
		/// Returns the data logger with the specified name, or a IXaDataLogger interface in ToolAutomation.ControlDeskNG.
		/// </summary>
		IXaDataLoggerInternal IXaDataLoggersInternal.Item( object dataLogger )
		{
			try
			{
				if ( dataLogger is string name )
				{
					// Matches DisplayName exactly and case-sensitively. With duplicate names the
					// first wins, and with no match First throws, which the catch turns into
					// ArgumentException.
					return new DataLoggerAutomation( DataLoggers.First( d => d.DisplayName == name ) );
				}

				// ElementAt throws for a negative index or one at or beyond the filtered count. A
				// null argument converts to 0, and fractional values round to even.
				return new DataLoggerAutomation( DataLoggers.ElementAt( Convert.ToInt32( dataLogger ) ) );
			}
			catch ( System.SystemException )
			{
				throw new System.ArgumentException();
			}
		}

		/// <summary>
		/// Returns whether an element with the specified name or a IXaDataLogger interface in ToolAutomation.ControlDeskNG is present in the collection.
		/// </summary>
		bool IXaDataLoggersInternal.Contains( object dataLogger )
		{
			if ( dataLogger is string name )
			{
				return DataLoggers.Any( d => d.DisplayName == name );
			}

			// Accepts another automation object and compares the DataLogger it wraps, so only the
			// identical instance counts as contained.
			if ( dataLogger is IInternalObjectProvider provider )
			{
				return provider.InternalObject is DataLogger logger && DataLoggers.Contains( logger );
			}

			// Any other argument type, including null, is reported as absent.
			return false;
		}

		/// <summary>
		/// Creates a new data logger with the specified name and appends it to the end of the data logger collection.
		/// </summary>
		IXaDataLoggerInternal IXaDataLoggersInternal.Add( String name )
		{
			// The name is set only after the logger is created and appended. Neither duplicate nor
			// empty names are rejected here, so a later lookup by name returns the first match.
			DataLogger dataLogger = ( DataLogger )Owner.AddDataLogger();
			dataLogger.DisplayName = name;
			return new DataLoggerAutomation( dataLogger );
		}
	}
}

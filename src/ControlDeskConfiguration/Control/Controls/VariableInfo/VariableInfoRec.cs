/*
 * Shows one signal origin's recording state against the recorder selected in the list view at
 * construction, matching rasters after mapping them through GetPlatformRaster. State is read from
 * the recorder but written through the list view. The row subscribes to the recorder's signal
 * collection when that collection raises change events, and Dispose must run to unsubscribe.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using torneTec.Common.MeasurementConfiguration;

namespace torneTec.MeasurementConfiguration.Control
{
	internal class VariableInfoRec : VariableInfo
	{
		private IRecorder recorder;

		public bool IsRecorded
		{
			get
			{
				return recorder.GetOriginRecorded(Origin);
			}
			set
			{
				ListView.SetRecordedState(this, value);
			}
		}

		public VariableInfoRec(ISignalOrigin origin, IPlatform platform, VariablesListView listView) : base(origin, platform, listView)
		{
			// The recorder is captured once, so a later change of the selected recorder does not
			// rebind this row.
			recorder = listView.SelectedRecorder;
			if (recorder.Signals is INotifyCollectionChanged notifier)
			{
				notifier.CollectionChanged += OnRecorderChanged;
			}
		}

		protected override string GetToolTip(IRaster raster)
		{
			return null;
		}

		protected override bool IsRasterPossible(IRaster raster)
		{
			raster = GetPlatformRaster(raster);
			return Origin.Signals.Any((ISignal sig) => sig.Raster == raster);
		}

		protected override bool IsRasterSelected(IRaster raster)
		{
			raster = GetPlatformRaster(raster);
			return Origin.Signals.Any((ISignal sig) => sig.Raster == raster && recorder.Signals.Contains(sig));
		}

		public void AddSignal(IRaster raster)
		{
			raster = GetPlatformRaster(raster);
			// Adds only when the origin has a signal at that raster that is not yet recorded, so
			// repeated calls do nothing.
			if (IsRasterPossible(raster) && !IsRasterSelected(raster))
			{
				ISignal sig = Origin.Signals.First(delegate (ISignal sig)
				{
					return sig.Raster == raster;
				});
				recorder.AddSignal(sig);
			}
		}

		private void OnRecorderChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Any addition refreshes the row, whatever its origin, while removals refresh once per
			// removed signal of this origin.
			if (e.NewItems != null)
			{
				RaisePropertyChanged();
			}
			if (e.OldItems == null)
			{
				return;
			}
			foreach (object oldItem in e.OldItems)
			{
				if (((ISignal)oldItem).Origin == Origin)
				{
					RaisePropertyChanged();
				}
			}
		}

		public override void Dispose()
		{
			if (recorder.Signals is INotifyCollectionChanged notifier)
			{
				notifier.CollectionChanged -= OnRecorderChanged;
			}
			base.Dispose();
		}
	}
}

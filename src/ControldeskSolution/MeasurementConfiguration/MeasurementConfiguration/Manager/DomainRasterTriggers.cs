/*
 * Keeps the DomainRasterTrigger objects keyed by raster trigger id and applies changes described
 * by RasterTriggerDto values or ids to them. Add locates the raster by platform and raster name
 * and creates the wrapper. The other methods look the wrapper up and call its Do* methods without
 * dispatching commands. Each method throws ArgumentException when the raster or id cannot be
 * found.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using torneTec.Common.MeasurementConfiguration;
using torneTec.ControlDesk.MeasurementTriggers.Interfaces;
using torneTec.ControlDesk.MeasurementTriggers.Interfaces.Dtos;
using torneTec.InterfaceDefinitions.Platform;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;

namespace torneTec.MeasurementConfiguration.Manager
{
    internal class DomainRasterTriggers: IDomainRasterTriggersModification
    {
        #region Private members

        private readonly DomainAdapter domainAdapter;
        private readonly IPlatforms platforms;
        /// <summary>
        /// Keyed by the DTO's raster trigger id; Dictionary.Add throws ArgumentException for an id
        /// that is already present.
        /// </summary>
        private readonly Dictionary<string, DomainRasterTrigger> domainRasterTriggers = new Dictionary<string, DomainRasterTrigger>();
        #endregion

        #region Construction

        public DomainRasterTriggers(DomainAdapter domainAdapter, IPlatforms platforms)
        {
            this.domainAdapter = domainAdapter;
            this.platforms = platforms;
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Searches every top-level platform plus the direct sub-platforms of each MpPlatform;
        /// deeper nesting is not searched. It uses the first platform whose Name equals
        /// RasterContainerId, then that platform's first raster whose Name equals RasterId.Id. A
        /// missing platform or raster, or a raster that is not an ITriggeredRaster, throws
        /// ArgumentException.
        /// </summary>
        public void Add(RasterTriggerDto rasterTriggerDto)
        {
            List<IPlatform> platformList = new List<IPlatform>();
            foreach(IPlatform plat in platforms)
            {
                platformList.Add(plat);
                var mpPlatform = plat as MpPlatform;
                if(mpPlatform != null)
                {
                    platformList.AddRange(mpPlatform.Platforms);
                }
            }
            IPlatform platform = platformList.FirstOrDefault(p => p.Name == rasterTriggerDto.RasterId.RasterContainerId);
            IRaster raster = platform?.Rasters.FirstOrDefault(r => r.Name == rasterTriggerDto.RasterId.Id);
            ITriggeredRaster triggeredRaster = raster as ITriggeredRaster;
            if(triggeredRaster != null)
            {
                DomainRasterTrigger domainRasterTrigger = new DomainRasterTrigger(rasterTriggerDto.Id, triggeredRaster, rasterTriggerDto.RasterTriggerType, domainAdapter);
                domainRasterTriggers.Add(rasterTriggerDto.Id, domainRasterTrigger);
                // Goes through the Enabled override. If the default differs from the current base
                // value, a SetRasterTriggerEnabledCommand is dispatched, and enabling throws
                // InvalidOperationException when CanBeEnabled is false. The stored value changes
                // only through DoSetEnabled.
                domainRasterTrigger.Enabled = domainRasterTrigger.EnabledDefaultValue;
            }
            else
            {
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// Only drops the dictionary entry; an unknown id throws ArgumentException.
        /// </summary>
        public void Remove(RasterTriggerDto rasterTriggerDto)
        {
            DomainRasterTrigger value;
            if(!domainRasterTriggers.TryGetValue(rasterTriggerDto.Id, out value) || !domainRasterTriggers.Remove(rasterTriggerDto.Id))
            {
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// The platform trigger is looked up first. An AssignedPlatformTriggerId that matches none
        /// yields null, which DoSetAssignedPlatformTrigger treats as unassignment. The raster
        /// trigger id itself must be known.
        /// </summary>
        public void AssignPlatformTrigger(RasterTriggerDto rasterTriggerDto)
        {
            IDomainPlatformTrigger trigger = domainAdapter.DomainPlatformTriggers.FirstOrDefault(t => t.Id == rasterTriggerDto.AssignedPlatformTriggerId);

            DomainRasterTrigger itemToSet;
            if(domainRasterTriggers.TryGetValue(rasterTriggerDto.Id, out itemToSet))
            {
                itemToSet.DoSetAssignedPlatformTrigger(trigger);
            }
            else
            {
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// Applies reported state straight through DoSetEnabled, unlike setting Enabled on the
        /// wrapper, which only dispatches a command.
        /// </summary>
        public void SetEnabled(string rasterTriggerId, bool isEnabled)
        {
            DomainRasterTrigger itemToSet;
            if(domainRasterTriggers.TryGetValue(rasterTriggerId, out itemToSet))
            {
                itemToSet.DoSetEnabled(isEnabled);
            }
            else
            {
                throw new ArgumentException();
            }
        }

        public void SetValidity(string rasterTriggerId, bool isValid)
        {
            DomainRasterTrigger itemToSet;
            if (domainRasterTriggers.TryGetValue(rasterTriggerId, out itemToSet))
            {
                itemToSet.DoSetValidity(isValid);
            }
            else
            {
                throw new ArgumentException();
            }
        }

        public void SetReadyForUse(string rasterTriggerId, bool isReadyForUse)
        {
            DomainRasterTrigger itemToSet;
            if (domainRasterTriggers.TryGetValue(rasterTriggerId, out itemToSet))
            {
                itemToSet.DoSetReadyForUse(isReadyForUse);
            }
            else
            {
                throw new ArgumentException();
            }
        }

        #endregion
    }
}

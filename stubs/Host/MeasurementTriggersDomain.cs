// Stand-in for the host's measurement-triggers domain (ControlDesk.MeasurementTriggers) and the application
// messaging and feature flags it rides on: the services DomainAdapter takes from its IServiceProvider. The domain
// keeps the platform triggers and the raster triggers, applies each command the component dispatches, and sends the
// matching events back through the event sender, from which the component updates its own objects. The host's
// service provider also holds its product-mode service.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Extensions.DependencyInjection;
using torneTec.ControlDesk.Infrastructure.ApplicationMessaging.Commands;
using torneTec.ControlDesk.Infrastructure.ApplicationMessaging.Events;
using torneTec.ControlDesk.Infrastructure.FeatureFlags;
using torneTec.ControlDesk.MeasurementTriggers.Interfaces.Commands.PlatformTriggers;
using torneTec.ControlDesk.MeasurementTriggers.Interfaces.Commands.RasterTriggers;
using torneTec.ControlDesk.MeasurementTriggers.Interfaces.Dtos;
using torneTec.ControlDesk.MeasurementTriggers.Interfaces.Events.PlatformTriggers;
using torneTec.ControlDesk.MeasurementTriggers.Interfaces.Events.RasterTriggers;
using torneTec.ControlDesk.MeasurementTriggers.Interfaces.Queries;
using torneTec.ControlDesk.Rasters.Interfaces.Dtos;

namespace torneTec.Host
{
    /// <summary>The host's feature flags: a flag is on when its type was enabled.</summary>
    public class FeatureFlagService : IFeatureFlagService
    {
        private readonly HashSet<Type> enabledFlags = new HashSet<Type>();

        public bool GetState<TFeatureFlag>() => enabledFlags.Contains(typeof(TFeatureFlag));

        public void Enable<TFeatureFlag>() => enabledFlags.Add(typeof(TFeatureFlag));

        public void Disable<TFeatureFlag>() => enabledFlags.Remove(typeof(TFeatureFlag));
    }

    public class ApplicationEventSender : IApplicationEventSender
    {
        public event EventHandler<ApplicationEventBase> ApplicationEventSent;

        public void Send(ApplicationEventBase applicationEvent) => ApplicationEventSent?.Invoke(this, applicationEvent);
    }

    public static class MeasurementTriggersServices
    {
        /// <summary>The service provider the host registers as IServiceProvider; one domain serves commands and queries.</summary>
        public static IServiceProvider Create(FeatureFlagService flags)
        {
            var services = new ServiceCollection();
            services.AddSingleton<IFeatureFlagService>(flags);
            services.AddSingleton<IApplicationEventSender, ApplicationEventSender>();
            services.AddSingleton(provider => new MeasurementTriggersDomain(provider.GetRequiredService<IApplicationEventSender>()));
            services.AddSingleton<IApplicationCommandDispatcher>(provider => provider.GetRequiredService<MeasurementTriggersDomain>());
            services.AddSingleton<IRasterTriggerQueries>(provider => provider.GetRequiredService<MeasurementTriggersDomain>());
            services.AddSingleton<ControlDesk.ProductMode.IProductModeService, ProductModeService>();
            return services.BuildServiceProvider();
        }
    }

    public class MeasurementTriggersDomain : IApplicationCommandDispatcher, IRasterTriggerQueries
    {
        // The component names its new triggers "<Resources.stringPlatformTrigger>  <n>" (DomainPlatformTriggers).
        private const string DefaultNamePrefix = "Platform trigger  ";

        // Identifiers in a condition that are not called as functions (posedge(...), negedge(...)) are its aliases.
        private static readonly Regex Alias = new Regex(@"\b[A-Za-z_]\w*\b(?!\s*\()");

        private readonly IApplicationEventSender eventSender;
        private readonly List<PlatformTrigger> platformTriggers = new List<PlatformTrigger>();
        private readonly List<RasterTriggerDto> rasterTriggers = new List<RasterTriggerDto>();

        public MeasurementTriggersDomain(IApplicationEventSender eventSender)
        {
            this.eventSender = eventSender;
        }

        public IEnumerable<RasterTriggerDto> GetAll() => rasterTriggers.ToList();

        /// <summary>Adds the start and stop trigger of a raster (raster name, platform name), once its platform is in the component.</summary>
        public bool AddRasterTriggers(RasterIdDto rasterId)
        {
            if (rasterTriggers.Any(t => t.RasterId.Equals(rasterId)))
            {
                return false;
            }

            RasterTriggerDto start = NewRasterTrigger(rasterId, RasterTriggerType.Start);
            RasterTriggerDto stop = NewRasterTrigger(rasterId, RasterTriggerType.Stop);
            rasterTriggers.Add(start);
            rasterTriggers.Add(stop);
            eventSender.Send(new RasterTriggersAddedEvent(start, stop));
            return true;
        }

        public bool RemoveRasterTriggers(RasterIdDto rasterId)
        {
            RasterTriggerDto start = rasterTriggers.FirstOrDefault(t => t.RasterId.Equals(rasterId) && t.RasterTriggerType == RasterTriggerType.Start);
            RasterTriggerDto stop = rasterTriggers.FirstOrDefault(t => t.RasterId.Equals(rasterId) && t.RasterTriggerType == RasterTriggerType.Stop);
            if (start == null || stop == null)
            {
                return false;
            }

            rasterTriggers.Remove(start);
            rasterTriggers.Remove(stop);
            eventSender.Send(new RasterTriggersRemovedEvent(start, stop));
            return true;
        }

        public ApplicationCommandResult Dispatch(ApplicationCommandBase applicationCommand)
        {
            return new ApplicationCommandResult(applicationCommand switch
            {
                AddPlatformTriggerCommand c => AddPlatformTrigger(c.Name),
                RemovePlatformTriggerCommand c => RemovePlatformTrigger(c.PlatformTriggerId),
                RenamePlatformTriggerCommand c => Change(c.PlatformTriggerId, t => IsFreeName(c.NewName), t => t.Name = c.NewName, dto => new PlatformTriggerRenamedEvent(dto)),
                SetPlatformTriggerConditionCommand c => Change(c.PlatformTriggerId, t => true, t => t.Condition = c.Condition ?? string.Empty, dto => new PlatformTriggerConditionChangedEvent(dto)),
                SetPlatformTriggerDelayCommand c => Change(c.PlatformTriggerId, t => !double.IsNaN(c.Delay), t => t.Delay = c.Delay, dto => new PlatformTriggerDelayChangedEvent(dto)),
                SetPlatformTriggerTimeoutCommand c => Change(c.PlatformTriggerId, t => !(c.Timeout < 0.0), t => t.Timeout = c.Timeout, dto => new PlatformTriggerTimeoutChangedEvent(dto)),
                AddPlatformTriggerDefineCommand c => Change(c.PlatformTriggerId, t => IsFreeSymbol(t, c.SymbolName), t => t.Defines.Add(new DefineDto(c.SymbolName, c.Uri)), dto => new PlatformTriggerDefinesChangedEvent(dto)),
                RemovePlatformTriggerDefineCommand c => Change(c.PlatformTriggerId, t => t.FindDefine(c.SymbolName) >= 0, t => t.Defines.RemoveAt(t.FindDefine(c.SymbolName)), dto => new PlatformTriggerDefinesChangedEvent(dto)),
                RenamePlatformTriggerDefineSymbolNameCommand c => Change(c.PlatformTriggerId, t => t.FindDefine(c.SymbolName) >= 0 && IsFreeSymbol(t, c.NewSymbolName), t => t.Defines[t.FindDefine(c.SymbolName)] = new DefineDto(c.NewSymbolName, t.Defines[t.FindDefine(c.SymbolName)].Uri), dto => new PlatformTriggerDefinesChangedEvent(dto)),
                SetPlatformTriggerDefineUriCommand c => Change(c.PlatformTriggerId, t => t.FindDefine(c.SymbolName) >= 0, t => t.Defines[t.FindDefine(c.SymbolName)] = new DefineDto(c.SymbolName, c.Uri), dto => new PlatformTriggerDefinesChangedEvent(dto)),
                AssignPlatformTriggerToRasterTriggerCommand c => Find(c.PlatformTriggerId) != null && SetRasterTrigger(c.RasterTriggerId, t => With(t, c.PlatformTriggerId, t.IsEnabled), dto => new RasterTriggerAssignmentChangedEvent(dto)),
                UnassignPlatformTriggerFromRasterTriggerCommand c => SetRasterTrigger(c.RasterTriggerId, t => With(t, null, t.IsEnabled), dto => new RasterTriggerAssignmentChangedEvent(dto)),
                SetRasterTriggerEnabledCommand c => SetRasterTrigger(c.RasterTriggerId, t => With(t, t.AssignedPlatformTriggerId, c.IsEnabled), dto => new RasterTriggerEnabledChangedEvent(dto)),
                _ => throw new NotSupportedException("The measurement-triggers domain has no handler for " + applicationCommand.GetType().Name + "."),
            });
        }

        private bool AddPlatformTrigger(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                int postfix = 1;
                while (!IsFreeName(DefaultNamePrefix + postfix))
                {
                    ++postfix;
                }

                name = DefaultNamePrefix + postfix;
            }
            else if (!IsFreeName(name))
            {
                return false;
            }

            var trigger = new PlatformTrigger { Id = Guid.NewGuid().ToString(), Name = name };
            platformTriggers.Add(trigger);
            eventSender.Send(new PlatformTriggerAddedEvent(trigger.ToDto()));
            return true;
        }

        private bool RemovePlatformTrigger(string id)
        {
            PlatformTrigger trigger = Find(id);
            if (trigger == null)
            {
                return false;
            }

            foreach (RasterTriggerDto rasterTrigger in rasterTriggers.Where(t => t.AssignedPlatformTriggerId == id).ToList())
            {
                SetRasterTrigger(rasterTrigger.Id, t => With(t, null, t.IsEnabled), dto => new RasterTriggerAssignmentChangedEvent(dto));
            }

            platformTriggers.Remove(trigger);
            eventSender.Send(new PlatformTriggerRemovedEvent(trigger.ToDto()));
            return true;
        }

        /// <summary>Applies a change to a platform trigger when allowed, sends its event, then the validity changes it causes.</summary>
        private bool Change(string id, Func<PlatformTrigger, bool> isAllowed, Action<PlatformTrigger> apply, Func<PlatformTriggerDto, ApplicationEventBase> changedEvent)
        {
            PlatformTrigger trigger = Find(id);
            if (trigger == null || !isAllowed(trigger))
            {
                return false;
            }

            apply(trigger);
            eventSender.Send(changedEvent(trigger.ToDto()));

            // Stand-in for the trigger-condition compiler: a condition is valid when it is not empty and every alias
            // it uses is the symbol name of one of the trigger's defines (no syntax check).
            bool isValid = trigger.Condition.Trim().Length != 0
                && Alias.Matches(trigger.Condition).Cast<Match>().All(m => trigger.FindDefine(m.Value) >= 0);
            if (isValid != trigger.IsValid)
            {
                trigger.IsValid = isValid;
                eventSender.Send(new PlatformTriggerValidityChangedEvent(trigger.ToDto()));
                UpdateRasterTriggerStates();
            }

            return true;
        }

        private bool SetRasterTrigger(string id, Func<RasterTriggerDto, RasterTriggerDto> change, Func<RasterTriggerDto, ApplicationEventBase> changedEvent)
        {
            int index = rasterTriggers.FindIndex(t => t.Id == id);
            if (index < 0)
            {
                return false;
            }

            rasterTriggers[index] = change(rasterTriggers[index]);
            eventSender.Send(changedEvent(rasterTriggers[index]));
            UpdateRasterTriggerStates();
            return true;
        }

        /// <summary>A raster trigger is valid when its platform trigger is, and ready for use when it is also enabled.</summary>
        private void UpdateRasterTriggerStates()
        {
            for (int index = 0; index < rasterTriggers.Count; index++)
            {
                RasterTriggerDto old = rasterTriggers[index];
                bool isValid = Find(old.AssignedPlatformTriggerId)?.IsValid ?? false;
                RasterTriggerDto updated = new RasterTriggerDto(old.Id, old.RasterId, old.RasterTriggerType, old.AssignedPlatformTriggerId, old.IsEnabled, isValid, isValid && old.IsEnabled);
                rasterTriggers[index] = updated;
                if (updated.IsValid != old.IsValid)
                {
                    eventSender.Send(new RasterTriggerValidityChangedEvent(updated));
                }

                if (updated.IsReadyForUse != old.IsReadyForUse)
                {
                    eventSender.Send(new RasterTriggerReadyForUseChangedEvent(updated));
                }
            }
        }

        private static RasterTriggerDto NewRasterTrigger(RasterIdDto rasterId, RasterTriggerType type)
        {
            return new RasterTriggerDto(rasterId.RasterContainerId + "/" + rasterId.Id + "/" + type, rasterId, type, null, false, false, false);
        }

        private static RasterTriggerDto With(RasterTriggerDto t, string assignedPlatformTriggerId, bool isEnabled)
        {
            return new RasterTriggerDto(t.Id, t.RasterId, t.RasterTriggerType, assignedPlatformTriggerId, isEnabled, t.IsValid, t.IsReadyForUse);
        }

        private PlatformTrigger Find(string id) => platformTriggers.FirstOrDefault(t => t.Id == id);

        private bool IsFreeName(string name) => !string.IsNullOrEmpty(name) && platformTriggers.All(t => t.Name != name);

        private static bool IsFreeSymbol(PlatformTrigger trigger, string symbolName) => !string.IsNullOrEmpty(symbolName) && trigger.FindDefine(symbolName) < 0;

        private class PlatformTrigger
        {
            public string Id;
            public string Name;
            public string Condition = string.Empty;
            public double Delay;
            public double? Timeout;
            public bool IsValid;
            public readonly List<DefineDto> Defines = new List<DefineDto>();

            public int FindDefine(string symbolName) => Defines.FindIndex(d => d.SymbolName == symbolName);

            public PlatformTriggerDto ToDto() => new PlatformTriggerDto(Id, Name, Condition, Delay, Timeout, IsValid, Defines.ToList());
        }
    }
}

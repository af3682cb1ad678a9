using torneTec.ControlDesk.Infrastructure.ApplicationMessaging.Commands;
using torneTec.ControlDesk.Infrastructure.ApplicationMessaging.Events;
using torneTec.ControlDesk.Infrastructure.FeatureFlags;
using torneTec.ControlDesk.MeasurementTriggers.Interfaces;
using torneTec.ControlDesk.MeasurementTriggers.Interfaces.Dtos;
using torneTec.ControlDesk.MeasurementTriggers.Interfaces.Events.PlatformTriggers;
using torneTec.ControlDesk.MeasurementTriggers.Interfaces.Events.RasterTriggers;
using torneTec.ControlDesk.MeasurementTriggers.Interfaces.Queries;
using torneTec.ControlDesk.VariablesManagementInterfaces;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.Common.MessageHandler;
using torneTec.Common.Types.Utilities;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;

namespace torneTec.MeasurementConfiguration.Manager;

/// <summary>
/// This class offers APIs to the domain (ControlDesk.MeasurementTriggers).
/// </summary>
/// <remarks>
/// The naming <c>DomainAdapter</c> was created since here the controlDesk separation into multiple domains
/// using multiple dlls can easily be integrated into the current architecture without a massive refactoring of the whole
/// MeasurementConfiguration. The <see cref="MeasurementSignalList"/> and all its dependencies would have needed retrofitting,
/// and the wiring from MeasurementConfiguration to MeasurementTriggers would have been more or less reversed.
/// </remarks>
internal class DomainAdapter
{
    #region FIELDS

    private readonly IFeatureFlagService featureFlagService;

    private readonly IApplicationEventSender applicationEventSender;
    private readonly IApplicationCommandDispatcher applicationCommandDispatcher;

    private readonly IRasterTriggerQueries rasterTriggerQueries;

    private readonly DomainRasterTriggers domainRasterTriggers;
    #endregion



    #region PROPERTIES
    /// <summary>
    /// This is queried on every access, so a flag change is seen on the next read without
    /// rebuilding the adapter.
    /// </summary>
    internal bool IsPlatformTriggerFeatureAvailable => featureFlagService.GetState<PlatformTriggerFeatureFlag>();

    /// <summary>
    /// This is exposed as the read-side interface. Changes are made through
    /// IDomainPlatformTriggersModification in the event handler.
    /// </summary>
    internal IDomainPlatformTriggers DomainPlatformTriggers { get; }

    #endregion



    #region CONSTRUCTOR
    /// <summary>
    /// Constructor
    /// </summary>
    internal DomainAdapter(IMessageHandler messageHandler, MeasurementSignalList measurementSignalList)
    {
        // GetRequiredService throws InvalidOperationException when a service is not registered, so
        // the constructor fails if any of the services below is missing.
        IServiceProvider serviceProvider = ServiceAccess.GetService<IServiceProvider>();

        featureFlagService = serviceProvider.GetRequiredService<IFeatureFlagService>();

        applicationEventSender = serviceProvider.GetRequiredService<IApplicationEventSender>();
        // Subscribing here ties this adapter's lifetime to the application-wide sender; Terminate
        // must remove this handler, otherwise the sender keeps the adapter alive and it keeps
        // mirroring events.
        applicationEventSender.ApplicationEventSent += ApplicationEventSender_ApplicationEventSent;
        
        applicationCommandDispatcher = serviceProvider.GetRequiredService<IApplicationCommandDispatcher>();

        rasterTriggerQueries = serviceProvider.GetRequiredService<IRasterTriggerQueries>();

        // This service comes from ServiceAccess directly, not from the provider above, so
        // GetRequiredService's missing-service check does not apply to it.
        IVariablesManagement variablesManagement = ServiceAccess.GetService<IVariablesManagement>();
        // Both domain wrappers receive this adapter before the constructor returns. The platform
        // wrapper is created first and gets the whole signal list.
        DomainPlatformTriggers = new DomainPlatformTriggers(this, measurementSignalList, messageHandler, variablesManagement);
        // The raster wrapper sees only the acquisition platforms, not the full signal list.
        domainRasterTriggers = new DomainRasterTriggers(this, measurementSignalList.Acquisition.Platforms);
    }

    #endregion



    #region METHODS

    /// <summary>
    /// Method that terminate the DomainAdapter
    /// </summary>
    internal void Terminate() => applicationEventSender.ApplicationEventSent -= ApplicationEventSender_ApplicationEventSent;

    /// <summary>
    /// Handler called when an <see cref="ApplicationEventBase"/> is sent to the whole application.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Changes caused by the API will trigger events (including XmlChanged,...).
    /// Not only the events from the <see cref="IMeasurementConfigurationManager"/> are triggered, but also from the
    /// <see cref="IMeasurementConfiguration"/>.
    /// </para>
    /// <para>
    /// To allow a synchronization also with other parts of the application, and the UI layer, the change-invoked-by-API
    /// updates the domain first and then propagates changes to the domain adapter.
    /// </para>
    /// </remarks>
    private void ApplicationEventSender_ApplicationEventSent(object? sender, ApplicationEventBase e)
    {
        // The cast holds because the property is only ever set to a DomainPlatformTriggers in the
        // constructor. If it is assigned another IDomainPlatformTriggers, this throws
        // InvalidCastException on every application event.
        IDomainPlatformTriggersModification platformTriggers = (IDomainPlatformTriggersModification)DomainPlatformTriggers;
        // The modification interfaces are used only inside this handler, so outside callers get
        // read access while changes arrive through domain events.
        IDomainRasterTriggersModification rasterTriggers = domainRasterTriggers;

        // Every application event reaches this handler; any type not matched below is ignored
        // without error.
        switch (e)
        {
            // MEASUREMENT TRIGGERS

            #region IDomainPlatformTriggers
            case PlatformTriggerAddedEvent PlatformTriggerAddedEvent:
                platformTriggers.Add(
                    PlatformTriggerAddedEvent.PlatformTriggerDto.Id,
                    PlatformTriggerAddedEvent.PlatformTriggerDto.Name
                );
                break;

            case PlatformTriggerRemovedEvent platformTriggerRemovedEvent:
                // Only the Id is used to find the entry to remove.
                platformTriggers.Remove(platformTriggerRemovedEvent.PlatformTriggerDto.Id);
                break;

            case PlatformTriggerRenamedEvent platformTriggerRenamedEvent:
                platformTriggers.Rename(
                    platformTriggerRenamedEvent.PlatformTriggerDto.Id,
                    platformTriggerRenamedEvent.PlatformTriggerDto.Name
                );
                break;

            case PlatformTriggerDelayChangedEvent platformTriggerDelayChangedEvent:
                platformTriggers.SetDelay(
                    platformTriggerDelayChangedEvent.PlatformTriggerDto.Id,
                    platformTriggerDelayChangedEvent.PlatformTriggerDto.Delay
                );
                break;

            case PlatformTriggerConditionChangedEvent platformTriggerConditionChangedEvent:
                platformTriggers.SetCondition(
                    platformTriggerConditionChangedEvent.PlatformTriggerDto.Id,
                    platformTriggerConditionChangedEvent.PlatformTriggerDto.Condition
                );
                break;

            case PlatformTriggerTimeoutChangedEvent platformTriggerTimeoutChangedEvent:
                platformTriggers.SetTimeout(
                    platformTriggerTimeoutChangedEvent.PlatformTriggerDto.Id,
                    platformTriggerTimeoutChangedEvent.PlatformTriggerDto.Timeout
                );
                break;

            case PlatformTriggerValidityChangedEvent platformTriggerValidityChangedEvent:
                platformTriggers.SetValidity(
                    platformTriggerValidityChangedEvent.PlatformTriggerDto.Id,
                    platformTriggerValidityChangedEvent.PlatformTriggerDto.IsValid
                );
                break;

            case PlatformTriggerDefinesChangedEvent platformTriggerDefinesChangedEvent:
                platformTriggers.UpdateDefines(
                    platformTriggerDefinesChangedEvent.PlatformTriggerDto.Id,
                    platformTriggerDefinesChangedEvent.PlatformTriggerDto.Defines
                );
                break;
            #endregion


            #region IDomainRasterTriggers
            // Raster triggers come in start/stop pairs, so one event updates both entries.
            case RasterTriggersAddedEvent rasterTriggersAddedEvent:
                rasterTriggers.Add(rasterTriggersAddedEvent.StartTriggerDto);
                rasterTriggers.Add(rasterTriggersAddedEvent.StopTriggerDto);
                break;

            // Removal also covers both the start and the stop trigger of the pair.
            case RasterTriggersRemovedEvent rasterTriggersRemovedEvent:
                rasterTriggers.Remove(rasterTriggersRemovedEvent.StartTriggerDto);
                rasterTriggers.Remove(rasterTriggersRemovedEvent.StopTriggerDto);
                break;

            case RasterTriggerAssignmentChangedEvent rasterTriggerAssignmentChangedEvent:
                // The whole DTO is passed, unlike the other cases, which take only the Id and one
                // changed value.
                rasterTriggers.AssignPlatformTrigger(
                    rasterTriggerAssignmentChangedEvent.RasterTriggerDto
                );
                break;

            case RasterTriggerEnabledChangedEvent rasterTriggerEnabledChangedEvent:
                rasterTriggers.SetEnabled(
                    rasterTriggerEnabledChangedEvent.RasterTriggerDto.Id,
                    rasterTriggerEnabledChangedEvent.RasterTriggerDto.IsEnabled
                );
                break;

            case RasterTriggerValidityChangedEvent rasterTriggerValidityChangedEvent:
                rasterTriggers.SetValidity(
                    rasterTriggerValidityChangedEvent.RasterTriggerDto.Id,
                    rasterTriggerValidityChangedEvent.RasterTriggerDto.IsValid
                );
                break;

            case RasterTriggerReadyForUseChangedEvent rasterTriggerReadyForUseChangedEvent:
                rasterTriggers.SetReadyForUse(
                    rasterTriggerReadyForUseChangedEvent.RasterTriggerDto.Id,
                    rasterTriggerReadyForUseChangedEvent.RasterTriggerDto.IsReadyForUse
                );
                break;
            #endregion
        }
    }

    /// <summary>
    /// Sends an application event to all interested subscribers of the specified type in the application.
    /// </summary>
    /// <typeparam name="TEvent">Type of the application event.</typeparam>
    /// <param name="applicationEvent">Event object with event parameters.</param>
    internal void SendApplicationEvent<TEvent>(TEvent applicationEvent) where TEvent : ApplicationEventBase => applicationEventSender.Send(applicationEvent);

    /// <summary>
    /// Finds the command handler for the given application command object and invokes the handler
    /// </summary>
    /// <typeparam name="TCommand">Type of the application command.</typeparam>
    /// <param name="applicationCommand">Command object with command parameters.</param>
    /// <returns>True          - In case of success</returns>
    /// <returns>False          - In case of failure</returns>
    internal bool DispatchApplicationCommand<TCommand>(TCommand applicationCommand) where TCommand : ApplicationCommandBase => applicationCommandDispatcher.Dispatch(applicationCommand).Success;

    /// <summary>
    /// Finds the command handler for the given application command object and invokes the handler
    /// </summary>
    /// <typeparam name="TCommand">Type of the application command.</typeparam>
    /// <typeparam name="TResult">Type of the command result.</typeparam>
    /// <param name="applicationCommand">Command object with command parameters.</param>
    /// <returns>True: Success ,False: Failure.</returns>
    internal bool DispatchApplicationCommand<TCommand, TResult>(TCommand applicationCommand) where TCommand : ApplicationCommandBase<TResult> => applicationCommandDispatcher.Dispatch(applicationCommand).Success;

    /// <summary>
    /// Get Raster triggers defined in the domain.
    /// </summary>
    internal IEnumerable<RasterTriggerDto> RasterTriggers => rasterTriggerQueries.GetAll();
    #endregion
}

/*
 * Holds the platform triggers of a measurement configuration and answers lookups by index, name or
 * id. Creating a trigger through Add sends an AddPlatformTriggerCommand through the domain adapter
 * and does not insert anything itself. The IDomainPlatformTriggersModification members then apply
 * changes to this collection by trigger id, either by adding or removing the trigger object or by
 * forwarding renames, delay, condition, timeout, validity and define updates to the matching
 * trigger.
 */
namespace torneTec.MeasurementConfiguration.Manager;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using torneTec.ControlDesk.MeasurementTriggers.Interfaces.Dtos;
using torneTec.Common.ExtensibleContextMenus;
using torneTec.Common.Types.Collections;
using torneTec.Common.MeasurementConfiguration;
using torneTec.Common.MessageHandler;
using torneTec.ControlDesk.MeasurementConfiguration;
using torneTec.ControlDesk.MeasurementTriggers.Interfaces.Commands.PlatformTriggers;
using torneTec.MeasurementConfiguration.Manager.ContextMenus;
using torneTec.MeasurementConfiguration.Manager.InternalInterfaces;
using torneTec.MeasurementConfiguration.Helpers;

internal class DomainPlatformTriggers : MonitoredCollection<DomainPlatformTrigger>, IDomainPlatformTriggers, IDomainPlatformTriggersModification, IContextMenuCreator
{
    #region Constructors and Destructors

    public DomainPlatformTriggers(DomainAdapter domainAdapter, MeasurementSignalList measurementSignalList, IMessageHandler messageHandler, ControlDesk.VariablesManagementInterfaces.IVariablesManagement variablesManagement)
    {
        this.domainAdapter = domainAdapter;
        this.measurementSignalList = measurementSignalList;
        this.messageHandler = messageHandler;
        this.variablesManagement = variablesManagement;
    }

    #endregion

    #region Implemented Interfaces

    #region IEnumerable

    /// <summary>
    /// Hides the base enumerator so callers enumerating through this type see
    /// IDomainPlatformTrigger items.
    /// </summary>
    public new IEnumerator<IDomainPlatformTrigger> GetEnumerator()
    {
        return base.GetEnumerator();
    }

    #endregion

    #region ControlDeskPlatformTrigger

    int IDomainPlatformTriggers.Count => base.Count;

    IDomainPlatformTrigger IDomainPlatformTriggers.Item(object item)
    {
        // An int is used as a zero-based index, a string returns the first trigger with that name
        // or null when none matches, and any other type throws ArgumentException.
        return item switch
        {
            int i => this[i],
            string name => this.FirstOrDefault<DomainPlatformTrigger>(t => t.Name == name),
            _ => throw new ArgumentException()
        };
    }

    bool IDomainPlatformTriggers.Contains(string name)
    {
        return this.Any<IDomainPlatformTrigger>(t => t.Name == name);
    }

    void IDomainPlatformTriggers.Add(string name)
    {
        this.Add(name);
    }

    #endregion

    #region IDomainPlatformTriggersModification

    /// <summary>
    /// The trigger object is built here with the shared adapter, signal list, message handler and
    /// variables management, so every trigger uses the same services.
    /// </summary>
    void IDomainPlatformTriggersModification.Add(string id, string name)
    {
        DomainPlatformTrigger platformTrigger = new DomainPlatformTrigger(id, name, domainAdapter, measurementSignalList, messageHandler, variablesManagement);
        this.Add(platformTrigger);
    }

    void IDomainPlatformTriggersModification.Remove(string id)
    {
        // First throws InvalidOperationException when no trigger has the id; the same holds for
        // every id-based member below.
        DomainPlatformTrigger triggerToDelete = this.Items.First(t => t.Id == id);
        this.Remove(triggerToDelete);
    }


    void IDomainPlatformTriggersModification.Rename(string id, string newName)
    {
        this.Items.First(t => t.Id == id).DoRename(newName);
    }

    void IDomainPlatformTriggersModification.SetDelay(string id, double delay)
    {
        this.Items.First(t => t.Id == id).DoSetDelay(delay);
    }

    void IDomainPlatformTriggersModification.SetCondition(string id, string condition)
    {
        this.Items.First(t => t.Id == id).DoSetCondition(condition);
    }

    void IDomainPlatformTriggersModification.SetTimeout(string id, double? timeout)
    {
        this.Items.First(t => t.Id == id).DoSetTimeout(timeout);
    }

    void IDomainPlatformTriggersModification.SetValidity(string id, bool isValid)
    {
        this.Items.First(t => t.Id == id).DoSetValidity(isValid);
    }

    void IDomainPlatformTriggersModification.UpdateDefines(string id, IReadOnlyCollection<DefineDto> defines)
    {
        this.Items.First(t => t.Id == id).UpdateDefines(defines);
    }

    #endregion

    #region IContextMenuCreator

    public void CreateContextMenu(IExtensibleMenuItems items)
    {
        DomainPlatformTriggersContextMenu.Create(items, this);
    }

    #endregion
    #endregion

    #region Miscellaneous

    /// <summary>
    /// A null or empty name is replaced by the next free default name before the command is built.
    /// </summary>
    internal void Add(string? name = null)
    {
        name = string.IsNullOrEmpty(name) ? this.GetNextFreePlatformTriggerName() : name;

        AddPlatformTriggerCommand command = new AddPlatformTriggerCommand(name);

        // A rejected command surfaces as ArgumentException; on success the collection is not
        // changed here.
        if (!this.domainAdapter.DispatchApplicationCommand<AddPlatformTriggerCommand, PlatformTriggerDto>(command))
        {
            throw new ArgumentException();
        }
    }

    /// <summary>
    /// Builds the resource text, two spaces and a counter starting at 1, trying each number in
    /// turn: with "…  1" and "…  2" taken, it returns "…  3".
    /// </summary>
    private string GetNextFreePlatformTriggerName()
    {
        string name;
        int postfix = 0;
        HashSet<string> platformTriggerNameList = new HashSet<string>(this.AsEnumerable<IDomainPlatformTrigger>().Select(t => t.Name));

        do
        {
            ++postfix;
            // Invariant culture keeps the number's digits the same whatever the current culture
            // is.
            name = MeasurementConfiguration.Properties.Resources.stringPlatformTrigger + "  " + postfix.ToString(CultureInfo.InvariantCulture);
        }
        while (platformTriggerNameList.Contains(name));

        return name;
    }

    #endregion

    #region Data

    private readonly DomainAdapter domainAdapter;

    private readonly MeasurementSignalList measurementSignalList;

    private readonly IMessageHandler messageHandler;

    private readonly ControlDesk.VariablesManagementInterfaces.IVariablesManagement variablesManagement;

    #endregion
}

using System.Linq;
using Telerik.Sitefinity.Events.Model;
using Telerik.Sitefinity.Modules.Events;
using Telerik.Sitefinity.Services.Migration;

namespace Migration.Classes
{
    /// <summary>
    /// Class that holds all functionality for importing events.
    /// </summary>
    public static class MigrationEvents
    {
        private static EventsManager m_EventsManager;

        /// <summary>
        /// Initializes the <see cref="MigrationEvents"/> class.
        /// </summary>
        static MigrationEvents()
        {
            m_EventsManager = EventsManager.GetManager(MigrationSettings.EventsProvider);
        }

        /// <summary>
        /// Checks the events manager.
        /// </summary>
        public static void CheckManagers()
        {
            if (m_EventsManager.Provider == null || MigrationSettings.ApplicationRestarted)
            {
                m_EventsManager = EventsManager.GetManager(MigrationSettings.EventsProvider);
            }
        }

        /// <summary>
        /// Imports an event with its start, end and location, publishes it and adds its comments.
        /// </summary>
        /// <param name="eventData">The migrated event</param>
        public static void ImportEvent(MigrationEvent eventData)
        {
            CheckManagers();

            if (m_EventsManager.GetItems<Event>().Any(i => i.Id == eventData.Id))
            {
                MigrationLogger.AppendLogMessage(string.Format("Skipping event \"<b>{0}</b>\", already exists.<br/>", eventData.Title));
                return;
            }

            MigrationLogger.AppendLogMessage(string.Format("Adding event \"<b>{0}</b>\".<br/>", eventData.Title));

            Event eventItem = m_EventsManager.CreateItem<Event>(eventData.Id);
            eventItem.EventStart = eventData.EventStart;
            eventItem.EventEnd = eventData.EventEnd;
            eventItem.Location = eventData.Location;
            MigrationGenericContents.SetContentValues(eventItem, eventData);
            m_EventsManager.SaveChanges();

            MigrationComments.AddCommentsToEvent(eventItem.Id, eventData.Comments, eventData.Language);
        }
    }
}

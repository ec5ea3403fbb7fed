/*
 * Each public Create method builds a full type name, passes it to CreateInstance, logs a fixed
 * message if anything throws, and casts the result to its interface. Names follow typeName, with
 * the folder segment taken from a FactoryType member's name: Backup and Backup_Calendar give
 * "GarviVo.Parsers.Information.Backup.Backup_Calendar". CreateVoiceMail uses a fixed full name
 * instead. Only the static name templates are shared, so the methods can be called in any order.
 */
using System;
using System.Reflection;
using ToolsHelper.SysLog;
using GarviVo.Parsers.Information.Interface;

namespace GarviVo.Parsers.Information.Factory
{
    /// <summary>
    /// Builds parser objects by name through reflection from the GarviVo assembly. Every Create
    /// method returns null, rather than throwing, when the type cannot be loaded or created, so
    /// callers must check for null.
    /// </summary>
    public class InformationFactory
    {
        /// <summary>
        /// 程序集名
        /// </summary>
        private static string assemblyName = "GarviVo";
        /// <summary>
        /// 路径+类名
        /// </summary>
        private static string typeName = "GarviVo.Parsers.Information.{0}.{1}";
        private static string folerName = "Backup";

        private static Object CreateInstance(String type)
        {
            // The assembly is loaded by its simple name on every call. A load failure throws, and
            // the calling Create method catches it.
            Assembly ass = Assembly.Load(assemblyName);

            if (ass == null)
            {
                return null;
            }

            // Assembly.CreateInstance returns null when no type with that exact, case-sensitive
            // name exists. It needs a public parameterless constructor on the type.
            return ass.CreateInstance(type);
        }

        public static IBackupBookmark CreateBackupBookmark()
        {
            Object obj = null;
            try
            {
                // Example: FactoryType.Backup formats to "Backup", so the requested name is
                // "GarviVo.Parsers.Information.Backup.Backup_Bookmark".
                obj = CreateInstance(String.Format(typeName, FactoryType.Backup.ToString(), "Backup_Bookmark"));
            }
            catch (Exception)
            {
                // Only this fixed message is logged, not the exception itself.
                LogMessager.WriteInfo("Create Backup Bookmark Instance Is Error.");
                obj = null;
            }
            if (obj != null)
            {
                // The cast runs outside the try, so it relies on the created type implementing
                // IBackupBookmark.
                return (IBackupBookmark)obj;
            }
            return null;
        }
        public static IServiceBookmark CreateServiceBookmark()
        {
            Object obj = null;
            try
            {
                // The same pattern with the Service segment gives
                // "GarviVo.Parsers.Information.Service.Service_Bookmark".
                obj = CreateInstance(String.Format(typeName, FactoryType.Service.ToString(), "Service_Bookmark"));
            }
            catch (Exception)
            {
                LogMessager.WriteInfo("Create Service Bookmark Instance Is Error.");
                obj = null;
            }
            if (obj != null)
            {
                return (IServiceBookmark)obj;
            }
            return null;
        }

        public static IBackupNote CreateBackupNote()
        {
            Object obj = null;
            try
            {
                obj = CreateInstance(String.Format(typeName, FactoryType.Backup.ToString(), "Backup_Note"));
            }
            catch (Exception)
            {
                LogMessager.WriteInfo("Create Backup Note Instance Is Error.");
                obj = null;
            }
            if (obj != null)
            {
                return (IBackupNote)obj;
            }
            return null;
        }

        public static IServiceNote CreateServiceNote()
        {
            Object obj = null;
            try
            {
                obj = CreateInstance(String.Format(typeName, FactoryType.Service.ToString(), "Service_Note"));
            }
            catch (Exception)
            {
                LogMessager.WriteInfo("Create Service Note Instance Is Error.");
                obj = null;
            }
            if (obj != null)
            {
                return (IServiceNote)obj;
            }
            return null;
        }

        public static IBackupContact CreateBackupContact()
        {
            Object obj = null;
            try
            {
                obj = CreateInstance(String.Format(typeName, FactoryType.Backup.ToString(), "Backup_Contact"));
            }
            catch (Exception)
            {
                LogMessager.WriteInfo("Create Backup Contact Instance Is Error.");
                obj = null;
            }
            if (obj != null)
            {
                return (IBackupContact)obj;
            }
            return null;
        }

        public static IServiceContact CreateServiceContact()
        {
            Object obj = null;
            try
            {
                obj = CreateInstance(String.Format(typeName, FactoryType.Service.ToString(), "Service_Contact"));
            }
            catch (Exception)
            {
                LogMessager.WriteInfo("Create Service Contact Instance Is Error.");
                obj = null;
            }
            if (obj != null)
            {
                return (IServiceContact)obj;
            }
            return null;
        }

        public static IBackupCalendar CreateBackupCalendar()
        {
            Object obj = null;
            try
            {
                obj = CreateInstance(String.Format(typeName, FactoryType.Backup.ToString(), "Backup_Calendar"));
            }
            catch (Exception)
            {
                LogMessager.WriteInfo("Create Backup Calendar Instance Is Error.");
                obj = null;
            }
            if (obj != null)
            {
                return (IBackupCalendar)obj;
            }
            return null;
        }

        public static IServiceCalendar CreateServiceCalendar()
        {
            Object obj = null;
            try
            {
                obj = CreateInstance(String.Format(typeName, FactoryType.Service.ToString(), "Service_Calendar"));
            }
            catch (Exception)
            {
                LogMessager.WriteInfo("Create Service Calendar Instance Is Error.");
                obj = null;
            }
            if (obj != null)
            {
                return (IServiceCalendar)obj;
            }
            return null;
        }

        public static IBackupCallHistory CreateBackupCallHistory()
        {
            Object obj = null;
            try
            {
                // Backup_CallHistory implements IBackupCallHistory, so the cast below holds for
                // the type this name resolves to.
                obj = CreateInstance(String.Format(typeName, FactoryType.Backup.ToString(), "Backup_CallHistory"));
            }
            catch (Exception)
            {
                LogMessager.WriteInfo("Create Backup CallHistory Instance Is Error.");
                obj = null;
            }
            if (obj != null)
            {
                return (IBackupCallHistory)obj;
            }
            return null;
        }

        public static IBackupSafariHistory CreateBackupSafariHistory()
        {
            Object obj = null;
            try
            {
                obj = CreateInstance(String.Format(typeName, FactoryType.Backup.ToString(), "Backup_SafariHistory"));
            }
            catch (Exception)
            {
                LogMessager.WriteInfo("Create Backup SafariHistory Instance Is Error.");
                obj = null;
            }
            if (obj != null)
            {
                return (IBackupSafariHistory)obj;
            }
            return null;
        }

        public static IVoiceMail CreateVoiceMail()
        {
            Object obj = null;
            try
            {
                // This type sits directly under the Information namespace, so its name is written
                // out in full rather than built from typeName.
                obj = CreateInstance("GarviVo.Parsers.Information.VoiceMailManager");
            }
            catch (Exception)
            {
                LogMessager.WriteInfo("Create VoiceMail Instance Is Error.");
                obj = null;
            }
            if (obj != null)
            {
                return (IVoiceMail)obj;
            }
            return null;
        }

    }
}

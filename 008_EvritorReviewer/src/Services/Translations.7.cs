using System.Collections.Generic;
using Evritor.Reviewer.Services.Interfaces;
using Evritor.Reviewer.Services.Enumerations;

namespace Evritor.Reviewer.Services
{
    /// <summary>Provides language specific text for reports</summary>
    public partial class Translations : ITranslations
    {
        #region Private Methods

        /// <summary>
        /// Builds the Spanish table that maps each TranslationKey to its display text for charts,
        /// batch prints, audit logs, user-account events, emails, certificate warnings, scheduled
        /// reports and database maintenance. Every call creates and returns a new dictionary, so a
        /// caller that changes the returned instance does not affect later calls. The table holds
        /// only the keys listed here. A key with no entry is absent from the dictionary, so reading
        /// it with the indexer throws KeyNotFoundException, and TryGetValue returns false. When a
        /// key is added to TranslationKey, give it an entry here, or the Spanish lookup for that
        /// key will fail in whatever way the caller handles a missing key.
        /// </summary>
        private Dictionary<TranslationKey, string> LoadSpanish()
        {
            return new Dictionary<TranslationKey, string>
            {
                { TranslationKey.PrintChart,                                    "Gráfico principal " },
                { TranslationKey.PrintChartFirstText,                           "Inicio: %D0% " },
                { TranslationKey.PrintChartDuration,                            "Duración del Gráfico: %P0% " },
                { TranslationKey.PrintInstrument,                               "Instrumento: %I%" },
                { TranslationKey.PrintGroup,                                    "Grupo: %G%" },
                { TranslationKey.PrintTitle,                                    "Instrumento: %S0%, Grupo: %S1% / %S2%" },
                { TranslationKey.PrintTitleCustom,                              "Grupo: %S0% / %S1%" },
                { TranslationKey.PrintTimeOfPrint,                              "Fecha de impresión: %D2% " },
                { TranslationKey.PrintedByUser,                                 "Impreso por el usuario: %D2% " },
                { TranslationKey.PrintTableHeaderDateTime,                      "Fecha/Hora" },
                { TranslationKey.PrintBatchFull,                                "Lote: %S0% " },
                { TranslationKey.PrintBatchInclude,                             "Contenido del Lote: %S0% " },
                { TranslationKey.PrintBatchOverlap,                             "Parte del Lote:: %S0% " },
                { TranslationKey.PrintBatchStart,                               "Inicio Lote: %D0% " },
                { TranslationKey.PrintBatchDuration,                            "Duración del Lote: %P0% " },

                { TranslationKey.AutomaticPrint,                                "Impresión automática" },

                { TranslationKey.Days,                                          "días" },
                { TranslationKey.Hour,                                          "hora" },
                { TranslationKey.Hours,                                         "horas" },
                { TranslationKey.Minute,                                        "minuto" },
                { TranslationKey.Minutes,                                       "minutos" },
                { TranslationKey.Second,                                        "segundo" },
                { TranslationKey.Seconds,                                       "segundos" },
                { TranslationKey.Milliseconds,                                  "milisegundos" },

                { TranslationKey.CsvHeaderDateTime,                             "FechaHora" },
                { TranslationKey.CsvHeaderMessages,                             "Mensajes" },

                { TranslationKey.PdfTableHeaderDateTime,                        "FechaHora" },

                { TranslationKey.Start,                                         "Inicio" },
                { TranslationKey.End,                                           "Fin" },
                { TranslationKey.Percent,                                       "Porcentaje" },
                { TranslationKey.Unknown,                                       "Desconocido" },
                { TranslationKey.Batch,                                         "Lote" },

                { TranslationKey.AlarmAbsoluteLow,                              "Alarma Baja absoluta" },
                { TranslationKey.AlarmAbsoluteHigh,                             "Alarma Altura absoluta" },
                { TranslationKey.AlarmDeviationIn,                              "Alarma Desviación en" },
                { TranslationKey.AlarmDeviationOut,                             "Alarma Desviación fuera" },
                { TranslationKey.AlarmRateOfChangeRise,                         "Alarma Ritmo de cambio de subida" },
                { TranslationKey.AlarmRateOfChangeFall,                         "Alarma Ritmo de cambio caída" },
                { TranslationKey.AlarmDeviationLow,                             "Alarma Desviación baja" },
                { TranslationKey.AlarmDeviationHigh,                            "Alarma Desviación de alta" },
                { TranslationKey.AlarmDigital,                                  "Alarma Digital" },

                { TranslationKey.AnnotationAnnotate,                            "Anotación (Anotar)" },
                { TranslationKey.AnnotationApproved,                            "Anotación (Aprobada)" },
                { TranslationKey.AnnotationReviewed,                            "Anotación (Revisada)" },
                { TranslationKey.AnnotationFail,                                "Anotación (Fallida)" },
                { TranslationKey.AnnotationReleased,                            "Anotación (Liberado)" },

                { TranslationKey.System,                                        "Sistema" },
                { TranslationKey.Power,                                         "Encender" },

                { TranslationKey.General,                                       "General" },
                { TranslationKey.Login,                                         "Iniciar sesión" },
                { TranslationKey.Signing,                                       "Firma" },
                { TranslationKey.Audit,                                         "Auditoría" },
                { TranslationKey.Report,                                        "Informe" },
                { TranslationKey.Ams2750,                                       "Ams2750" },
                { TranslationKey.Alarm,                                         "Alarma" },
                { TranslationKey.Reporting,                                     "Informe" },

                { TranslationKey.User,                                          "Usuario:" },

                { TranslationKey.Annotation,                                    "Anotación" },

                { TranslationKey.TooManyMessages,                               "No hay suficiente espacio para imprimir todos los mensajes" },

                { TranslationKey.SMTPConfigRunning,                             "Si puede leer esto, su configuración de SMTP está funcionando" },
                { TranslationKey.SMTPConfigTest,                                "Test de configuración SMTP" },
                { TranslationKey.SMTPConfigError,                               "Configuración SMTP incorrecta" },

                { TranslationKey.ConfigChangeFailACConfirm,                     "Cambio de configuración incorrecto: Falta #callbackUrl# tag en la Confirmación de Cuenta de la plantilla de email." },
                { TranslationKey.ConfigChangeFailResetPW,                       "Cambio de configuración incorrecto: Falta #callbackUrl# tag en Reset de Contraseña de la plantilla de email." },
                { TranslationKey.ConfigUpdated,                                 "La configuración fue actualizada" },

                { TranslationKey.ForcePWChangeBy,                               "Usuario %% forzado a cambiar su contraseña." },
                { TranslationKey.ForcePWChangeTo,                               "Usuario %% forzado un cambio de contraseña" },
                { TranslationKey.UserRemovedFromRole,                           "Usuario %u% fue eliminado del rol %g%" },
                { TranslationKey.UserRemovedFromRoleBy,                         "Usuario %u% eliminó el rol %g% de esta cuenta" },
                { TranslationKey.UserAssignedToRole,                            "El usuario %u% fue asignado al rol %g%" },
                { TranslationKey.UserAssignedToRoleBy,                          "usuario %u% asignó el rol %g% a esta cuenta" },

                { TranslationKey.UpdatedAccount,                                "El usuario %u% fue actualizado" },
                { TranslationKey.UpdatedAccountBy,                              "Usuario %u% ha actualizado esta cuenta" },

                { TranslationKey.UserCreated,                                   "Usuario %u% fue creado" },
                { TranslationKey.UserCreatedBy,                                 "Usuario %u% ha creado esta cuenta" },

                { TranslationKey.UserDeactivated,                               "Usuario %u% fue desactivado" },
                { TranslationKey.UserDeactivatedBy,                             "Usuario %u% desactivó esta cuenta" },

                { TranslationKey.UserActivated,                                 "Usuario %u% fue activado" },
                { TranslationKey.UserActivatedBy,                               "usuario %u% activó esta cuenta" },


                { TranslationKey.EmailConfirmation,                             "Enviar email de confirmación al usuario %u%" },
                { TranslationKey.EmailConfirmationBy,                           "Usuario %u% envió un email de confirmación" },

                { TranslationKey.PWResetEmail,                                  "Enviar email de reset de contraseña al usuario %u%" },
                { TranslationKey.PWResetEmailBy,                                "Usuario %u% envió un email de reset de contraseña" },

                { TranslationKey.PWChangeRequired,                              "Se requiere cambio de contraseña" },
                { TranslationKey.LoginSuccess,                                  "Acceso de usuario correcto" },
                { TranslationKey.EmailUnconfirmed,                              "Email de usuario no confirmado" },
                { TranslationKey.UserLoggedOut,                                 "Usuario se ha logado" },
                { TranslationKey.LockedAfterNMins,                              "Cuenta de usuario fue bloqueada por %m% minutos después de %a% intentos fallidos" },
                { TranslationKey.InvalidPW,                                     "Contraseña incorrecta" },
                { TranslationKey.LockedUntil,                                   "Cuenta de usuario bloqueada hasta %d% - %t%" },
                { TranslationKey.AccLocked,                                     "Cuenta de usuario bloqueada." },
                { TranslationKey.InvalidRefresh,                                "Refresco no válido" },
                { TranslationKey.SessionExpired,                                "Sesión de usuario ha terminado" },
                { TranslationKey.EmailConfirmed,                                "Usuario confirmó su email" },
                { TranslationKey.SomethingWrong,                                "Algo fue erróneo¡" },
                { TranslationKey.PWReset,                                       "El usuario reseteó su contraseña" },
                { TranslationKey.PWResetFail,                                   "Reset de contraseña de usuario incorrecto" },
                { TranslationKey.PWChange,                                      "El usuario cambió su contraseña" },
                { TranslationKey.PWChangeFail,                                  "Cambio de contraseña incorrecto" },
                { TranslationKey.ForgotPW,                                      "El usuario olvidó su contraseña y pidió un email de reset de contraseña." },
                { TranslationKey.TooManyTries,                                  "Demasiado intentos fallidos de acceso, por favor contacte con su administrador." },
                { TranslationKey.UnableToSend,                                  "Imposible enviar un email, por favor contacte con su administrador." },
                { TranslationKey.LoginDenied,                                   "Acceso denegado" },
                { TranslationKey.RequestedBy,                                   "Requerido por" },
                { TranslationKey.UserXLocked,                                   "Usuario %u% está bloqueado." },
                { TranslationKey.UserXLockedAdmin,                              "Usuario %u% está bloqueado. Por favor contacte con su administrador." },
                {TranslationKey.DataSrcNotFound,                                "Origen del dato no encontrado" },

                { TranslationKey.PrintSuccess,                                  "Comando de impresión correcto." },
                { TranslationKey.PrintCancelled,                                "Comando de impresión cancelado." },
                { TranslationKey.PrintFail,                                     "Comando de impresión incorrecto" },
                { TranslationKey.PrintTimeout,                                  "Imposible imprimir (printer timeout)" },

                { TranslationKey.InstrAlreadyExists,                            "El Instrumento ya existe." },
                { TranslationKey.ChanRemoved,                                   "Canal eliminado - Número de canal: %c%, Nombre de canal %n%" },
                { TranslationKey.MsgRemoved,                                    "Tipo de mensaje eliminado: %t%" },
                { TranslationKey.SampleIntModified,                             "Intervalo de muestreo modificado. Era %b%, ahora es %a%" },
                { TranslationKey.ActiveDirectoryErr,                            "Por favor, contacte con su administrador acerca su servidor de Active Directory" },

                { TranslationKey.EmailSent,                                     "Email enviado" },
                { TranslationKey.NoPW,                                          "No se ha introducido contraseña" },
                { TranslationKey.NoData,                                        "Sin datos" },
                { TranslationKey.InsufficientPermission,                        "Insuficientes permisos para completar esta acción." },
                { TranslationKey.UnableToConnect,                               "Imposible conectar con el servidor" },
                { TranslationKey.ServiceBusy,                                   "El servicio está ocupado, intente nuevamente más tarde." },
                { TranslationKey.UnableToAddRole,                               "Imposible añadir role." },
                { TranslationKey.UnableToRemoveRole,                            "Imposible eliminar role." },
                { TranslationKey.UnableToRemoveGroup,                           "Imposible eliminar el grupo %g%." },
                { TranslationKey.RoleAlreadyExists,                             "Rol %g% ya existe" },
                { TranslationKey.AccDeleted,                                    "Cuenta de usuario deshabilitada." },
                { TranslationKey.ServicesNotStarted,                            "Imposible contectar, uno o más servicios no ha arrancado." },

                { TranslationKey.ConfirmAccount,                                "Confirme su cuenta Reviewer" },
                { TranslationKey.ResetPW,                                       "Resete su contraseña" },
                { TranslationKey.AccExpired,                                    "Cuenta de usuario ha expirado." },
                { TranslationKey.InstrumentId,                                  "Id de Instrumento: %MA% " },
                { TranslationKey.AuditLogHeader,                                "Imprimir registro de desviaciones" },

                { TranslationKey.SessionTimeout,                                "(sesión caducada)" },
                { TranslationKey.InsufficientPermissionToSign,                  "Permisos insuficientes para firmar esta acción." },
                { TranslationKey.NoRoleSelected,                                "Debe seleccionar al menos un rol." },

                { TranslationKey.InvalidSignatures,                             "Firmas no válidas" },
                { TranslationKey.Signed,                                        "Firmado" },
                { TranslationKey.Authorised,                                    "Autorizado" },
                { TranslationKey.Explanation,                                   "Explicación" },
                { TranslationKey.NoPermissionsSelected,                         "Al menos un permiso es requerido" },

                { TranslationKey.RoleInExclusiveUse,                            "Imposible borrar rol %R% - %n% usuario(s) existente utilizando exclusivamente este rol." },
                { TranslationKey.AD_NoSecureConnectionEnabled,                  "Conexión no segura habilitado" },
                { TranslationKey.AD_SslForEncryptionIsEnabled,                  "SSL para encriptación habilitado" },
                { TranslationKey.AD_SslInformation,                             "SSL informaciones" },
                { TranslationKey.AD_TlsSecureTransportIsEnable,                 "TLS transporte seguro habilitado" },
                { TranslationKey.DeleteDatabase,                                "Limpiar base de datos" },
                { TranslationKey.ServerConfigChangeSuccess,                     "Cambio de configuración del servidor correcto" },
                { TranslationKey.ServerConfigChangeReverted,                    "Cambio de configuración del servidor revertido" },

                { TranslationKey.CustomGroupAlreadyExists,                      "Un grupo personalizado llamado %CustomGroupName% ya existe." },
                { TranslationKey.SiteAlreadyExists,                             "Una Vista llamada %Name% ya existe." },


                 { TranslationKey.UserRetired,                                  "Usuario %UserName% es retirado." },

                { TranslationKey.ValueWas,                                      "Era" },
                { TranslationKey.ValueIs,                                       "Es" },
                { TranslationKey.ValueTrue,                                     "Verdadero" },
                { TranslationKey.ValueFalse,                                    "Falso" },

                { TranslationKey.DeviationLogIncluded,                          "Registro de desviación de impresión incluida" },
                { TranslationKey.DeviationLogNotIncluded,                       "Registro de desviación de impresión no incluida" },

                { TranslationKey.IncludeMessages,                               "Incluir mensajes" },
                { TranslationKey.AllMessages,                                   "Todos los mensajes" },

                { TranslationKey.BrowserClosed,                                 "(navegador cerrado)" },


                { TranslationKey.ActionSignature,                               "Acción firmada" },
                { TranslationKey.ActionAuthorization,                           "Acción autorizada" },

                { TranslationKey.CursorStatistics,                              "Estadísticas del cursor" },
                { TranslationKey.CursorPosition,                                "Posición del cursor" },
                { TranslationKey.Cursor,                                        "Cursor" },
                { TranslationKey.Cursor1,                                       "Cursor 1" },
                { TranslationKey.Cursor2,                                       "Cursor 2" },

                { TranslationKey.PrintChartSpeed,                               "Velocidad de gráfico: %value% %units%" },

                { TranslationKey.MinutesPerPage,                                "minutos/página" },
                { TranslationKey.HoursPerPage,                                  "horas/página" },
                { TranslationKey.DaysPerPage,                                   "días/página" },
                { TranslationKey.MmPerHour,                                     "mm/hora" },
                { TranslationKey.InchesPerHour,                                 "pulgadas/hora" },

                { TranslationKey.FitToNUnits,                                   "ajustar a %N% %chartspeedunits%"},

                { TranslationKey.InvalidChar,                                   "Se encontró un carácter no válido. No se permiten etiquetas HTML." },
                { TranslationKey.InvalidData,                                   "Dato no válido" },
                { TranslationKey.ChannelName,                                   "Nombre del canal" },

                { TranslationKey.Min,                                           "Min" },
                { TranslationKey.Max,                                           "Max" },
                { TranslationKey.Avg,                                           "Med" },
                { TranslationKey.ValueAtCursor,                                 "Valor en el cursor" },
                { TranslationKey.ConnectionEstablished,                         "Conexión establecida" },
                { TranslationKey.ConnectionNotEstablished,                      "Imposible establecer conexión" },
                { TranslationKey.NoFilesAtAddressDirs,                          "Ningún fichero encontrado en  %serverAddresses% en %directories%" },
                { TranslationKey.AggregateException,                            "Mientras extrae archivos de %serverAddresses% en %directories% se lanzó una excepción Agregada: %e%" },
                { TranslationKey.FTPException,                                  "Mientras extrae archivos de %serverAddresses% en %directories%: %e%" },
                { TranslationKey.DirectoryNotSet,                               "El directorio no está configurado para el(los) instromento(s) %names% en %serverAddresses%" },
                { TranslationKey.InstrumentNotAvailable,                        "El instrumento %names% en %serverAddresses% no está disponible en la red" },
                { TranslationKey.ServerNotAvailable,                            "El %protocol% servidor en %serverAddresses% contiene ficheros del(los) instrumento(s) %names% no está disponible en la red " },

                { TranslationKey.DeleteES5Index,                                "Delete Elasticsearch 5 index" },

                { TranslationKey.Pages,                                         "paginas" },
                { TranslationKey.Millimeters,                                   "mm" },
                { TranslationKey.Inches,                                        "pulgadas" },

                { TranslationKey.CleanupScopeAll,                               "Eliminar todos los datos" },
                { TranslationKey.CleanupScopeGroupView,                         "Eliminar datos de vista de grupo" },
                { TranslationKey.CleanupScopeInstrument,                        "Eliminar datos de instrumento" },
                { TranslationKey.CleanupScopeGroup,                             "Eliminar datos de grupo" },
                { TranslationKey.CleanupScopeBatches,                           "Eliminar lotes de grupo" },

                { TranslationKey.Day,                                           "día" },
                { TranslationKey.Week,                                          "semana" },
                { TranslationKey.Weeks,                                         "semanas" },
                { TranslationKey.Month,                                         "mes" },
                { TranslationKey.Months,                                        "meses" },
                { TranslationKey.Year,                                          "año" },

                { TranslationKey.DatabaseManagement,                            "Gestión Base de Datos" },
                { TranslationKey.IndexRemoved,                                  "Índice %índiceNombre% eliminado porque está vacío" },
                { TranslationKey.NothingToRemove,                               "Nada que eliminar" },
                { TranslationKey.DocumentsRemovedLog,                           "Índice %índiceNombre% : %countar% documentos eliminados." },

                { TranslationKey.RangeStart,                                    "Inicio de Rango" },
                { TranslationKey.RangeEnd,                                      "Fin de Rango" },
                { TranslationKey.Duration,                                      "Duración" },

                { TranslationKey.ChartSampleInterval,                           "Gráfico: %SIV% %SIT%" },
                { TranslationKey.TableSampleInterval,                           "Tabla: %SIV% %SIT%" },
                { TranslationKey.SampleInterval,                                "Intervalo Muestreo: %SIV% %SIT%" },
                { TranslationKey.SampleIntervalAutomatic,                       "Automático" },
                { TranslationKey.TableSampleIntervalRawData,                    "Datos Crudos" },
                { TranslationKey.CannotPrintTableOfValuesAtRequestedSampleInterval, "No se puede producir una tabla de valores en el intervalo de muestra solicitado" },

                { TranslationKey.OlderThan,                                     "más antiguo que" },
                { TranslationKey.Every,                                         "todo" },

                { TranslationKey.Now,                                           "ahora" },
                { TranslationKey.FirstStartAt,                                  "Primero empieza %d% %h%" },

                { TranslationKey.SaveTask,                                      "Salvar tarea" },
                { TranslationKey.DelTask,                                       "Borrar tarea" },
                { TranslationKey.StartTask,                                     "Iniciar tarea" },
                { TranslationKey.StopTask,                                      "Parar tarea" },

                { TranslationKey.Task,                                          "Tarea" },

                { TranslationKey.DateTime,                                      "Fecha/Hora" },
                { TranslationKey.LogType,                                       "Tipo Log" },
                { TranslationKey.LogTypes,                                      "Tipos de Log: %LT%" },
                { TranslationKey.Description,                                   "Descripción" },
                { TranslationKey.IPAddress,                                     "Dirección IP" },
                { TranslationKey.Changes,                                       "Cambios" },

                { TranslationKey.LogReportTitle,                                "Informe de Audit Log (%TS%) %U%" },
                { TranslationKey.LogSearchTerm,                                 "Buscar Término: (%ST%)" },
                { TranslationKey.AllLogTypes,                                   "Todo Tipo de Logs" },

                { TranslationKey.AccountCreation,                               "Creación de Cuenta" },
                { TranslationKey.Administration,                                "Administración" },
                { TranslationKey.EmailValidation,                               "Email Validación" },
                { TranslationKey.Logout,                                        "Cerrar sesión" },
                { TranslationKey.Notification,                                  "Notificación" },
                { TranslationKey.Other,                                         "Otro" },
                { TranslationKey.PasswordChange,                                "Cambiar Contraseña" },
                { TranslationKey.PasswordReset,                                 "Reset Contraseña" },
                { TranslationKey.PointProperties,                               "Propiedades del Punto" },
                { TranslationKey.PrintConfigChange,                             "Configuración de la impresora" },
                { TranslationKey.RoleManagement,                                "Gestión del Rol" },
                { TranslationKey.ServerManagement,                              "Gestión del Servidor" },
                { TranslationKey.Token,                                         "Token" },
                { TranslationKey.UserSignature,                                 "Firma de Usuario" },

                { TranslationKey.InView,                                        "en vista" },
                { TranslationKey.VirtualInstrument,                             "Instrument virtual" },

                { TranslationKey.ForbiddenMultipleSession,                      "No se permiten múltiples sesiones por usuario" },
                { TranslationKey.CloseSession,                                  "Su sesión fue cancelada por %1 at %2" },

                { TranslationKey.CertificateExpirationWarning,                  "Advertencia de caducidad del certificado de Reviewer" },
                { TranslationKey.CertificateExpirationWarningDetail,            "%1 caducará en %2 días" },
                { TranslationKey.InvalidDataInMessage,                          "Datos no válidos en el mensaje" },

                { TranslationKey.Channel,                                       "Canal" },
                { TranslationKey.Type,                                          "Tipo" },
                { TranslationKey.LowLimit,                                      "Límite bajo" },
                { TranslationKey.HighLimit,                                     "Límite alto" },
                { TranslationKey.MinMaxValue,                                   "Valor Min/Max" },
                { TranslationKey.NoExcursions,                                  "Sin excursión" },
                { TranslationKey.NumberOfExcursions,                            "Número de excursiones" },
                { TranslationKey.Summary,                                       "Resumen" },
                { TranslationKey.Details,                                       "Detalles" },

                { TranslationKey.ScheduledReport,                               "Informe programado" },
                { TranslationKey.CreateScheduledReport,                         "Crear un informe programado" },
                { TranslationKey.EditScheduledReport,                           "Editar un informe programado" },
                { TranslationKey.DeleteScheduledReport,                         "Borrar un informe programado" },
                { TranslationKey.RunScheduledReport,                            "Ejecutar un informe programado" },
                { TranslationKey.ScheduledReportGenerated,                      "Informe  %reportName% fichero generado %path%" },
                { TranslationKey.LastUpdatedBy,                                 "Última actualización por: %user%" },

                { TranslationKey.ReportFromTo,                                  "Informe desde %start% a %end%" },

                { TranslationKey.ReportAlreadyExists,                           "El informe llmado %name% ya existe." },

                { TranslationKey.SampleIntervalWasChanged,                      "Demasiados datos en bruto. Se ha utilizado un intervalo de muestra en estos datos de (%interval%)" },

                { TranslationKey.ChannelDetailsHeader,                          "Detalles de canal para Grupo %g%, Instrumento  %i%" },
                { TranslationKey.RealChannel,                                   "Real" },
                { TranslationKey.DerivedChannel,                                "Derivado" },
                { TranslationKey.TotaliserChannel,                              "Totalizador" },
                { TranslationKey.CounterChannel,                                "Contador" },
                { TranslationKey.ChannelNumber,                                 "Número de canal" },
                { TranslationKey.Colors,                                        "Colores" },
                { TranslationKey.Units,                                         "Unidades" },

                { TranslationKey.Group,                                         "Grupo" },
                { TranslationKey.Instrument,                                    "Instrumento" },

                { TranslationKey.CertCreationFailed,                            "No se puede agregar el certificado" },

                { TranslationKey.CertificateTestEmailTitle,                     "Advertencia de certificado de Reviewer" },
                { TranslationKey.SyslogTestEmailTitle,                          "Configuración del Syslog de Reviewer" },

                { TranslationKey.CertificateInvalidWarning,                     "El certificado de Reviewer %1 ya no es válido" },
                { TranslationKey.CertificateNoMoreValid,                        "Los certificados de Reviewer ya no son válidos" },

                { TranslationKey.AcknowledgeMissedReports,                      "Usuario %u% informes perdidos reconocidos para el informe: %r% (grupo: %g%)" },
                { TranslationKey.AtLeastOneChannelRequired,                     "Por favor, seleccione al menos un canal" },
                { TranslationKey.CannotProduceReportAtRequestedSampleInterval,  "Imposible realizar el informe en el intervalo de muestra solicitado" },
                { TranslationKey.Low,                                           "Bajo" },
                { TranslationKey.High,                                          "Alto" },

                { TranslationKey.SecurityRevision,                              "Revisión de seguridad" },
                { TranslationKey.ConfigurationRevision,                         "Revisión de configuración" },

                { TranslationKey.InvalidUserFolder,                             "Carpeta no encontrada o no accesible" },
                { TranslationKey.InvalidUserFolderWhenPrintingBatch,            "Carpeta %1 no encontrada o no accesible cuando se imprime lote %2" },
                { TranslationKey.InvalidUserFolderWhenPrintingReport,           "Carpeta %1 no encontrada o no accesible cuando se imprime informe %2" },
                { TranslationKey.InvalidUserFolderWhenPrintingBatchUnableToWrite, "Imposible escribir en la carpeta  %1 al imprimir el lote %2" },
                { TranslationKey.InvalidUserFolderWhenPrintingReportUnableToWrite, "Imposible escribir en la carpeta  %1 al imprimir el informe %2" },

                { TranslationKey.DataGap,                                       "Hueco de datos" },

                { TranslationKey.InsertedAt,                                    "Insertado en" },
                { TranslationKey.CreatedOn,                                     "Creado en" },
                { TranslationKey.InvalidCallbackAddress,                        "Dirección de devolución de llamada no válida" }
            };
        }

        #endregion
    }
}

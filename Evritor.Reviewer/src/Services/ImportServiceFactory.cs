/*
 * Hands out importers and data consumers for the Uhh and Pkd data kinds by running delegates
 * supplied to the constructor. A get call runs its delegate each time it is made, so the delegate
 * decides whether callers get a new instance or a shared one. The getters are virtual, so a
 * subclass can override any of them.
 */
using System;
using Evritor.Data.Pkd;
using Evritor.Data.Uhh;

namespace Evritor.Reviewer.Services
{
    public class ImportServiceFactory
    {
        private Func<IUhhFileImporter> _uhhImporterFactory;
        private Func<IPkdFileImporter> _pkdImporterFactory;
        private Func<IUhhDataConsumer> _uhhConsumerFactory;
        private Func<IPkdDataConsumer> _pkdConsumerFactory;
        public ImportServiceFactory(Func<IUhhFileImporter> uhhImporterFactory, Func<IPkdFileImporter> pkdImporterFactory, Func<IUhhDataConsumer> uhhConsumerFactory, Func<IPkdDataConsumer> pkdConsumerFactory)
        {
            _uhhImporterFactory = uhhImporterFactory;
            _pkdImporterFactory = pkdImporterFactory;
            _uhhConsumerFactory = uhhConsumerFactory;
            _pkdConsumerFactory = pkdConsumerFactory;
        }
        /// <summary>
        /// Nothing is cached here, so two calls return whatever the delegate returned on each of
        /// those calls.
        /// </summary>
        public virtual IUhhFileImporter GetUhhImporter()
        {
            return _uhhImporterFactory(); 
        }
        public virtual IPkdFileImporter GetPkdImporter()
        {
            return _pkdImporterFactory();
        }
        public virtual IUhhDataConsumer GetUhhConsumer()
        {
            return _uhhConsumerFactory();
        }
        public virtual IPkdDataConsumer GetPkdConsumer()
        {
            return _pkdConsumerFactory();
        }
    }
}

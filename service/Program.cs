namespace JaldeMex.CitectIDE.Asb.Service
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using JaldeMex.CitectIDE.Asb.Browse.ProviderV1;
    using JaldeMex.CitectIDE.Asb.Stubs;
    using JaldeMex.CitectIDE.Asb.Web.BrowseV1;
    using JaldeMex.CitectIDE.Asb.Web.CommonV1;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// The start of the browse service.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Serves the stand-in's project data until the process is stopped.
        /// </summary>
        /// <param name="args">The base address, the instance name and the upload folder, each optional.</param>
        public static void Main(string[] args)
        {
            var baseAddress = args.Length > 0 ? args[0] : "http://localhost:5080/";
            var instanceName = args.Length > 1 ? args[1] : "Project";
            var uploadFolder = args.Length > 2 ? args[2] : Path.Combine(Path.GetTempPath(), "asb-uploads");
            var provider = new ProjectBrowseProvider(
                uploadFolder,
                new EntityDefinition { Name = "Variable", EntityType = typeof(JObject), MaxResults = 100 },
                new EntityDefinition { Name = "Document", EntityType = typeof(JObject), IsFile = true, MaxResults = 100 });
            using (var service = new BrowseService(baseAddress, new Dictionary<string, IBrowseProvider> { [instanceName] = provider }))
            {
                service.Start();
                Console.WriteLine("Serving " + instanceName + " at " + baseAddress);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}

namespace JaldeMex.CitectIDE.Asb.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using JaldeMex.CitectIDE.Asb.Browse.ProviderV1;
    using JaldeMex.CitectIDE.Asb.Stubs;
    using JaldeMex.CitectIDE.Asb.Web.BrowseV1;
    using JaldeMex.CitectIDE.Asb.Web.CommonV1;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Serves the stand-in as "Project" on a free loopback port, with a client for it.
    /// </summary>
    public abstract class Served : IDisposable
    {
        private readonly string uploadFolder = Directory.CreateTempSubdirectory().FullName;

        private readonly BrowseService service;

        protected Served()
        {
            // Port 0 lets the system choose a free port; the listener is stopped at once so
            // HttpListener can bind that port.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            // The trailing slash is needed both by HttpListener for a prefix and by BrowseClient's
            // relative paths.
            this.Address = new Uri("http://localhost:" + ((IPEndPoint)free.LocalEndpoint).Port + "/");
            free.Stop();
            // Variable's MaxResults of 2 is what the paging test relies on.
            var provider = new ProjectBrowseProvider(
                this.uploadFolder,
                new EntityDefinition { Name = "Variable", EntityType = typeof(JObject), MaxResults = 2 },
                new EntityDefinition { Name = "Document", EntityType = typeof(JObject), IsFile = true, MaxResults = 100 });
            this.service = new BrowseService(this.Address.ToString(), new Dictionary<string, IBrowseProvider> { ["Project"] = provider });
            this.service.Start();
            this.Client = new BrowseClient(this.Address);
        }

        protected Uri Address { get; }

        protected BrowseClient Client { get; }

        public void Dispose()
        {
            this.service.Dispose();
            Directory.Delete(this.uploadFolder, true);
        }
    }
}

// Stand-in for the OWIN, OWIN CORS and Web API OWIN packages, not served here: only what Startup and WebServer call.
using Microsoft.Owin.Cors;
using Owin;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Cors;
using System.Web.Http;

namespace Owin
{
    public interface IAppBuilder
    {
        IList<DelegatingHandler> Steps { get; }
        HttpMessageHandler Server { get; set; }
    }

    public static class AppBuilderExtensions
    {
        /// <summary>
        /// Only the three booleans of the policy are read below; unlike the real CORS middleware, a
        /// policy that lists specific origins, methods or headers gets no Access-Control headers
        /// from this stub.
        /// </summary>
        public static void UseCors(this IAppBuilder app, CorsOptions options)
        {
            app.Steps.Add(new CorsStep { Options = options });
        }

        /// <summary>
        /// Unlike the real package, which adds Web API as a pipeline stage in call order, this stub
        /// only sets the one final handler: steps added by UseCors run ahead of it whatever the
        /// call order, and a second call replaces the first.
        /// </summary>
        public static void UseWebApi(this IAppBuilder app, HttpConfiguration config)
        {
            app.Server = new HttpServer(config);
        }
    }
}

namespace System.Web.Cors
{
    public class CorsPolicy
    {
        public bool AllowAnyOrigin { get; set; }
        public bool AllowAnyHeader { get; set; }
        public bool AllowAnyMethod { get; set; }
    }
}

namespace Microsoft.Owin.Cors
{
    public class CorsOptions
    {
        public CorsPolicyProvider PolicyProvider { get; set; }
    }

    public class CorsPolicyProvider
    {
        public Func<HttpRequestMessage, Task<CorsPolicy>> PolicyResolver { get; set; }
    }

    class CorsStep : DelegatingHandler
    {
        internal CorsOptions Options;

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (!request.Headers.Contains("Origin"))
                return await base.SendAsync(request, cancellationToken);

            var policy = await Options.PolicyProvider.PolicyResolver(request);
            bool preflight = request.Headers.TryGetValues("Access-Control-Request-Method", out var method) && request.Method == HttpMethod.Options;
            var response = preflight ? new HttpResponseMessage { Content = new StringContent("") } : await base.SendAsync(request, cancellationToken);
            if (policy.AllowAnyOrigin)
                response.Headers.Add("Access-Control-Allow-Origin", "*");
            if (preflight && policy.AllowAnyMethod)
                response.Headers.Add("Access-Control-Allow-Methods", method);
            if (preflight && policy.AllowAnyHeader && request.Headers.TryGetValues("Access-Control-Request-Headers", out var headers))
                response.Headers.Add("Access-Control-Allow-Headers", headers);
            return response;
        }
    }
}

namespace Microsoft.Owin.Hosting
{
    public static class WebApp
    {
        class AppBuilder : IAppBuilder
        {
            public IList<DelegatingHandler> Steps { get; } = new List<DelegatingHandler>();
            public HttpMessageHandler Server { get; set; }
        }

        public static IDisposable Start<TStartup>(string url) where TStartup : new()
        {
            var app = new AppBuilder();
            typeof(TStartup).GetMethod("Configuration").Invoke(new TStartup(), new object[] { app });
            var invoker = new HttpMessageInvoker(HttpClientFactory.CreatePipeline(app.Server, app.Steps));
            var listener = new HttpListener();
            listener.Prefixes.Add(url + "/");
            listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    var _ = Answer(await listener.GetContextAsync(), invoker);
                }
            });
            return listener;
        }

        private static async Task Answer(HttpListenerContext context, HttpMessageInvoker invoker)
        {
            var request = new HttpRequestMessage(new HttpMethod(context.Request.HttpMethod), context.Request.Url);
            request.Content = new StreamContent(context.Request.InputStream);
            foreach (string name in context.Request.Headers)
            {
                string[] values = context.Request.Headers.GetValues(name);
                if (!request.Headers.TryAddWithoutValidation(name, values))
                    request.Content.Headers.TryAddWithoutValidation(name, values);
            }

            using (HttpResponseMessage response = await invoker.SendAsync(request, CancellationToken.None))
            {
                context.Response.StatusCode = (int)response.StatusCode;
                foreach (var header in response.Headers.Concat(response.Content.Headers))
                    context.Response.AddHeader(header.Key, string.Join(", ", header.Value));
                await response.Content.CopyToAsync(context.Response.OutputStream);
                context.Response.Close();
            }
        }
    }
}

/*
 * Builds the OWIN pipeline that WebServer starts: attribute routes plus a default controller/id
 * route, behind a CORS policy that admits any origin, header and method.
 */
using Microsoft.Owin.Cors;
using Owin;
using System.Threading.Tasks;
using System.Web.Cors;
using System.Web.Http;

namespace CashierService
{
    class Startup
    {
        public void Configuration(IAppBuilder app)
        {
            HttpConfiguration config = new HttpConfiguration();
            config.MapHttpAttributeRoutes();

            config.Routes.MapHttpRoute(
               name: "DefaultApi",
               routeTemplate: "{controller}/{id}",
               defaults: new {id = RouteParameter.Optional}
            );

            /* Web Cross Origin */
            var corsPolicy = new CorsPolicy
            {
                AllowAnyOrigin = true,
                AllowAnyHeader = true,
                AllowAnyMethod = true,
            };
            var options = new CorsOptions()
            {
                PolicyProvider = new CorsPolicyProvider()
                {
                    PolicyResolver = request => Task.FromResult(corsPolicy)
                }
            };
            // Middleware runs in registration order, so CORS must be added before Web API to
            // answer cross-origin requests before the controllers see them.
            app.UseCors(options);

            app.UseWebApi(config);
        }
    }
}

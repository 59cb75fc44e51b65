/*
 * Runs the site API request helper against a local test server that issues tokens of a given
 * lifetime and accepts one app id. Each test points the SiteApiHost and SiteAppId settings at that
 * server, then calls GetToken and Request through its own subclass. The first test checks the
 * echoed bodies and the error for an unknown app id, and the second checks that a token outliving
 * its lifetime is replaced.
 */
using FrameworkBase.MultiOrg.Infrastructure;
using Newtouch.Core.Common.Exceptions;
using SiteApi;
using System;
using System.Threading;
using Xunit;

namespace FrameworkBase.Tests
{
    public class InfrastructureTests
    {
        /// <summary>
        /// Static members of a generic base exist once per closed type, so JobApi and RetryApi keep
        /// apart whatever static state SiteAPIRequestHelperBase holds, and one test's token does
        /// not carry into the other.
        /// </summary>
        private class JobApi : SiteAPIRequestHelperBase<JobApi>
        {
        }

        private class RetryApi : SiteAPIRequestHelperBase<RetryApi>
        {
        }

        public class Echo
        {
            public string name { get; set; }
            public string path { get; set; }
            public string appId { get; set; }
        }

        [Fact]
        public void RequestsAreAnsweredAndABadAppIdGivesTheSiteApiError()
        {
            using (var server = new SiteApiServer(TimeSpan.FromMinutes(1), "app1"))
            {
                Composition.Setting("SiteApiHost", server.Url);
                Composition.Setting("SiteAppId", "app1");
                Assert.NotNull(JobApi.GetToken());
                var first = JobApi.Request<Echo>("orders/find", new { name = "first" });
                // Both path forms are expected to reach the server as "/orders/find" and
                // "/patients/find": a missing leading slash is added, and a present one is not
                // doubled.
                var second = JobApi.Request<Echo>("/patients/find", new { name = "second" });
                Assert.Equal(("first", "/orders/find", "app1"), (first.name, first.path, first.appId));
                Assert.Equal(("second", "/patients/find", "app1"), (second.name, second.path, second.appId));

                // Changing the setting after a token was fetched still makes the next request
                // fail, and the server's own text becomes the exception message.
                Composition.Setting("SiteAppId", "bad");
                var error = Assert.Throws<FailedException>(() => JobApi.Request("orders/find", new { name = "third" }));
                Assert.Equal("unknown appId: bad", error.Message);
            }
        }

        [Fact]
        public void AnExpiredTokenIsFetchedAnew()
        {
            using (var server = new SiteApiServer(TimeSpan.FromMilliseconds(300), "app1"))
            {
                Composition.Setting("SiteApiHost", server.Url);
                Composition.Setting("SiteAppId", "app1");
                var token = RetryApi.GetToken();
                Assert.Equal("first", RetryApi.Request<Echo>("orders/find", new { name = "first" }).name);
                // 500 ms outlasts the 300 ms lifetime, so the next request can only succeed by
                // fetching a new token.
                Thread.Sleep(500);
                Assert.Equal("second", RetryApi.Request<Echo>("orders/find", new { name = "second" }).name);
                Assert.NotEqual(token, RetryApi.GetToken());
            }
        }
    }
}

/*
 * Checks that an AnalyticsClient from the shared StandIn gets its access token before the first
 * call, and that a failed call surfaces as a plain Exception carrying the message text sent back.
 * Each test uses a fresh workspace id, so tests sharing one StandIn never see each other's tables.
 */
using System;
using Xunit;

namespace BelriNor.Tests
{
    /// <summary>
    /// xUnit hands every class in this collection the same StandIn instance through the
    /// constructor.
    /// </summary>
    [Collection("stand-in")]
    public class ClientTests
    {
        private readonly StandIn _standIn;

        public ClientTests(StandIn standIn)
        {
            _standIn = standIn;
        }

        [Fact]
        public void SignInTradesTheRefreshTokenBeforeTheFirstRequest()
        {
            long viewId = _standIn.NewSalesTable(_standIn.Client(), 1, _standIn.NewWorkspaceId());

            Assert.True(viewId > 0);
        }

        [Fact]
        public void EmptyRefreshTokenIsRefusedWithTheServersReason()
        {
            // Creating the bulk instance is not expected to throw; only the import inside
            // Assert.Throws, which makes the first request, must fail.
            IBulkAPI bulk = _standIn.Client("").GetBulkInstance(1, _standIn.NewWorkspaceId());

            Exception ex = Assert.Throws<Exception>(() => bulk.ImportRawDataInNewTable("T", "csv", false, "A\n1\n", null));
            Assert.Contains("invalid refresh_token", ex.Message);
        }

        [Fact]
        public void FailureAnswerThrowsWithTheServersMessage()
        {
            AnalyticsClient client = _standIn.Client();
            long workspaceId = _standIn.NewWorkspaceId();
            long viewId = _standIn.NewSalesTable(client, 1, workspaceId);

            Exception ex = Assert.Throws<Exception>(() => client.GetViewInstance(1, workspaceId, viewId).DeleteRow("Colour = 'Red'", null));
            Assert.Contains("no such column: Colour", ex.Message);
        }
    }
}

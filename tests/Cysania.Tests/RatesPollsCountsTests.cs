/*
 * Exercises ratings, polls and view counters, each in a section of its own. Rate items with a
 * weight are defined per section and tallied per document path. Polls keep titled items with
 * numeric values under a document. Views are collected by Counter and written to storage when
 * CounterJob runs.
 */
using System;
using Cysania.FileSystem;
using Cysania.Polls;
using Cysania.Rates;
using Xunit;

[Collection("site")]
public class RatesPollsCountsTests
{
    readonly SiteHost host;
    public RatesPollsCountsTests(SiteHost host) { this.host = host; host.Run("", Users.Ensure); }

    [Fact]
    public void RatingADocument()
    {
        host.Run("admin", () =>
        {
            CategoryController.CreateDirectory("/r14/");
            Document d = Users.Doc("/r14/", "d");
            // Two rate items with weights 3 and 1.
            RateController.CreateRateItem("/r14/", "好", 3);
            RateController.CreateRateItem("/r14/", "差", 1);
            RateCollection items = RateController.GetRateItems("/r14/");
            Assert.Equal(2, d.GetRates().Count);

            RateController.RedressalRate(items[0].RateItemID, "/r14/d");
            // The path without a leading slash rates the same document, so two ratings of weight 3
            // give Quality 6 and still two entries.
            RateController.RedressalRate(items[0].RateItemID, "r14/d");
            Assert.Equal(6, d.GetRates()[0].Quality);
            Assert.Equal(2, d.GetRates().Count);
            RateController.RedressalRate(items[1].RateItemID, "/r14/d");
            DocumentRateCollection rates = RateController.GetDocumentRates("/r14/d");
            // The weight-1 rating adds to 6 + 1 = 7, and Percent(1) is 1/7 of that, checked to
            // four places.
            Assert.Equal(7, rates.TotalQualities);
            Assert.Equal(1f / 7, rates.Percent(1), 4);
            // TotalRatings counts ratings, not weights: three.
            Assert.Equal(3, DocumentController.GetDocuments("/r14/", 1, SortDocumentsBy.TotalRatings, SortOrder.Descending)[0].TotalRatings);
            // This overload takes a path and a name, and throws when no such document exists.
            Assert.Throws<DocumentNotFoundException>(() => RateController.RedressalRate(items[0].RateItemID, "/r14/", "none", 1));
        });
    }

    [Fact]
    public void PollItemsAndResults()
    {
        host.Run("admin", () =>
        {
            CategoryController.CreateDirectory("/p15/");
            Users.Doc("/p15/", "poll");
            Poll poll = new Poll("/p15/", "poll");
            poll.CreatePollItem("甲");
            poll.CreatePollItem("乙");
            poll.CreatePollItem("丙");
            PollItemCollection items = poll.GetPollItems();
            items[0].Value = 3;
            poll.UpdatePollItem(items[0]);
            items[1].Value = 1;
            poll.UpdatePollItem(items[1]);
            poll.DeletePollItem(items[2].PollItemID);

            items = new Poll("/p15/", "poll").GetPollItems();
            Assert.Equal(2, items.Count);
            Assert.Equal("甲", items[0].Title);
            // After 丙 is deleted, values 3 and 1 remain, so item 0 holds 3 / (3 + 1) = 0.75.
            Assert.Equal(0.75f, items.Percent(0));
        });
    }

    [Fact]
    public void ViewsCountedSavedAndReadByRange()
    {
        host.Run("admin", () =>
        {
            CategoryController.CreateDirectory("/v16/");
            Users.Doc("/v16/", "d");
            for (int i = 0; i < 3; i++) Counter.AddViewCount("/v16/", "d");
            // Runs the job with no configuration node, which writes out the three counted views.
            new CounterJob().Execute(null);
            foreach (ViewCounterType type in Enum.GetValues(typeof(ViewCounterType)))
                Assert.Equal(3, Counter.GetViewCount("/v16/", "d", type));
            // DateTime.Today is midnight, so a range ending there excludes the views made today
            // and counts 0.
            Assert.Equal(0, Counter.GetViewCount("/v16/", "d", DateTime.Today.AddDays(-3), DateTime.Today));
            Assert.Equal(3, DocumentController.GetDocuments("/v16/", 0, 1, SortDocumentsBy.TotalViews, SortOrder.Descending).Documents[0].TotalViews);
        });
    }
}

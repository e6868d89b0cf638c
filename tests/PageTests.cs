/*
 * Tests Default.aspx over HTTP. Get fetches the page, PostBack resends its hidden fields with
 * chosen control values, and Options reads one drop-down's value-to-text pairs, which the tests
 * compare with the script's rows or the encoded provider message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace ConnectionWebPartSample.Tests
{
    /// <summary>
    /// Drives Default.aspx as served by start.sh, with real postbacks.
    /// </summary>
    public class PageTests
    {
        static readonly HttpClient Http = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:8080/") };

        static string Send(HttpRequestMessage request)
        {
            // Blocks on each task; a non-success status fails the test with the page body as its
            // message.
            var response = Http.SendAsync(request).Result;
            var page = response.Content.ReadAsStringAsync().Result;
            Assert.True(response.IsSuccessStatusCode, page);
            return page;
        }

        static string Get() => Send(new HttpRequestMessage(HttpMethod.Get, ""));

        // Posts the page back as a browser does: its hidden fields (__VIEWSTATE, __EVENTVALIDATION,
        // __EVENTTARGET, ...) with the given fields.
        static string PostBack(string page, params string[] fields)
        {
            // Only hidden inputs written with their attributes in exactly this order are carried
            // over; anything else must be passed in fields.
            var form = Regex.Matches(page, "<input type=\"hidden\" name=\"(\\w+)\" id=\"\\w+\" value=\"([^\"]*)\"")
                .Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
            // fields holds name and value in turn, and a given name replaces a hidden field of the
            // same name.
            for (int i = 0; i < fields.Length; i += 2)
                form[fields[i]] = fields[i + 1];
            return Send(new HttpRequestMessage(HttpMethod.Post, "") { Content = new FormUrlEncodedContent(form) });
        }

        static Dictionary<string, string> Options(string page, string list)
        {
            var select = Regex.Match(page, "<select name=\"" + Regex.Escape(list) + "\"[^>]*>(.*?)</select>", RegexOptions.Singleline);
            Assert.True(select.Success, page);
            return Regex.Matches(select.Groups[1].Value, "value=\"([^\"]*)\">([^<]*)<")
                .Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
        }

        [Fact]
        public void MessageSentWithTheButtonShowsEncodedInTheConsumer()
        {
            // Posting the submit button's name with its caption is how a browser reports a click
            // on it; the markup typed in the text must come back HTML-encoded.
            var page = PostBack(Get(), "Provider$ctl00", "<b>hi</b>", "Provider$ctl01", "Enter Message for Consumer");
            Assert.Contains("<span>Message from provider is &lt;b&gt;hi&lt;/b&gt;</span>", page);

            page = PostBack(page, "Provider$ctl00", "", "Provider$ctl01", "Enter Message for Consumer");
            Assert.Contains("<span>Message from provider is </span>", page);
        }

        [Fact]
        public void CustomersListsEveryCustomerOfTheScript()
        {
            var customers = Options(Get(), "CustomersPart$ctl00");
            Assert.Equal(new Dictionary<string, string>
            {
                ["1"] = "Alice Archer", ["2"] = "Bob Baker", ["3"] = "Carol Cooper", ["4"] = "Dan Draper",
            }, customers);
        }

        [Fact]
        public void ChoosingACustomerListsItsOrders()
        {
            // Setting __EVENTTARGET to the list and its value to "3" reproduces the postback the
            // page's script sends when that list changes.
            var page = PostBack(Get(), "__EVENTTARGET", "CustomersPart$ctl00", "CustomersPart$ctl00", "3");
            Assert.Equal(new Dictionary<string, string>
            {
                ["104"] = "2026-04-02", ["105"] = "2026-05-17", ["106"] = "2026-06-30",
            }, Options(page, "OrdersPart$ctl00"));

            // Customer 4 has no orders, so the orders list must render with no options.
            page = PostBack(page, "__EVENTTARGET", "CustomersPart$ctl00", "CustomersPart$ctl00", "4");
            Assert.Empty(Options(page, "OrdersPart$ctl00"));
        }
    }
}

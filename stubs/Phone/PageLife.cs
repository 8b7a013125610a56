// Stands in for the phone platform's page renderers: as they do, tells each page when it becomes visible
// (SendAppearing) or hidden (SendDisappearing), checked after every piece of work on the main thread; and, as
// loading an application does, starts each new Application (SendStart).
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace PhoneStandIn
{
    static class PageLife
    {
        static Application app;
        static List<Page> visible = new List<Page>();

        /// <summary>The pages a renderer keeps on screen: root to leaf; a drawer's master stays attached while closed.</summary>
        static void Collect(Page page, List<Page> into)
        {
            if (page == null)
                return;
            into.Add(page);
            switch (page)
            {
                case NavigationPage navigation: Collect(navigation.CurrentPage, into); break;
                case MasterDetailPage masterDetail: Collect(masterDetail.Master, into); Collect(masterDetail.Detail, into); break;
                case MultiPage<Page> multi: Collect(multi.CurrentPage, into); break;
            }
        }

        internal static void Update()
        {
            for (int round = 0; round < 10; round++)
            {
                if (Application.Current != app)
                {
                    app = Application.Current;
                    visible = new List<Page>();
                    app?.SendStart();
                }
                var now = new List<Page>();
                Collect(app?.MainPage, now);
                if (now.SequenceEqual(visible))
                    return;
                var before = visible;
                visible = now;
                foreach (var page in before.Except(now).Reverse())
                    page.SendDisappearing();
                foreach (var page in now.Except(before))
                    page.SendAppearing();
            }
        }
    }
}

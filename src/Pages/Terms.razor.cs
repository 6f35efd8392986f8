/*
 * Serves a fixed terms-and-conditions page, the same way as the privacy page: a routed component
 * that writes one constant HTML string and nothing else. It has no parameters, injected services,
 * state or event handlers, so its output never varies. All wording, layout and outbound links live
 * in the string. Changing the page means editing that text, following the HTML rules noted on the
 * constant.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq;

namespace Tormeria.Maps.Pages
{
    /// <summary>
    /// The router maps /terms to this component. The path must not collide with another page's
    /// route, and changing it moves the page to a new address.
    /// </summary>
    [Route("/terms")]
    public class Terms: ComponentBase
    {
        /// <summary>
        /// Holds the complete page as a verbatim C# string: each double quote in the HTML is
        /// doubled ("") and line breaks are kept. The string reaches the browser as raw HTML, so
        /// HTML escaping still applies inside it; that is why the title and heading write the
        /// ampersand as &amp;amp;. Typographic apostrophes and dashes are ordinary Unicode
        /// characters in the string and need no escaping. Sections repeat one pattern: a center
        /// block, an h2, an empty divider div, then strong paragraphs. The third-party list uses
        /// plain anchors that open in a new tab with rel=noopener noreferrer.
        /// </summary>
        private const string Markup = @"<html>
<head>
    <meta charset=""utf-8"">
    <meta name=""viewport"" content=""width=device-width"">
    <title>Terms &amp; Conditions</title>
    <style>
        body {
            font-family: 'Helvetica Neue', Helvetica, Arial, sans-serif;
            padding: 1em;
        }
    </style>
</head>
<body>
    <div class=""container"" style=""margin-top:20px"">
        <center class=""Bordered-Box"" style=""margin-bottom:12px"">
            <h2>Terms &amp; Conditions</h2>
            <div class=""Bordered-Box-Section"" style="" margin-top: 10px;""></div>
            <strong>
                By downloading or using the app, these terms will
                automatically apply to you – you should make sure therefore
                that you read them carefully before using the app. You’re not
                allowed to copy, or modify the app, any part of the app, or
                our trademarks in any way. You’re not allowed to attempt to
                extract the source code of the app, and you also shouldn’t try
                to translate the app into other languages, or make derivative
                versions. The app itself, and all the trade marks, copyright,
                database rights and other intellectual property rights related
                to it, still belong to Weltalor.
            </strong>
            <strong>
                Weltalor is committed to ensuring that the app is
                as useful and efficient as possible. For that reason, we
                reserve the right to make changes to the app or to charge for
                its services, at any time and for any reason. We will never
                charge you for the app or its services without making it very
                clear to you exactly what you’re paying for.
            </strong>
            <strong>
                The Sithiyam Ruwa app stores and processes personal data that
                you have provided to us, in order to provide our
                Service. It’s your responsibility to keep your phone and
                access to the app secure. We therefore recommend that you do
                not jailbreak or root your phone, which is the process of
                removing software restrictions and limitations imposed by the
                official operating system of your device. It could make your
                phone vulnerable to malware/viruses/malicious programs,
                compromise your phone’s security features and it could mean
                that the Sithiyam Ruwa app won’t work properly or at all.
            </strong>
            <div>
                <strong>
                    The app does use third party services that declare their own
                    Terms and Conditions.
                </strong>
                <strong>
                    Link to Terms and Conditions of third party service
                    providers used by the app
                </strong>
                <ul>
                    <li><a href=""https://policies.google.com/terms"" target=""_blank"" rel=""noopener noreferrer"">Google Play Services</a></li>
                    <li><a href=""https://developers.google.com/admob/terms"" target=""_blank"" rel=""noopener noreferrer"">AdMob</a></li>
                    <li><a href=""https://firebase.google.com/terms/analytics"" target=""_blank"" rel=""noopener noreferrer"">Google Analytics for Firebase</a></li>
                </ul>
            </div>
            <strong>
                You should be aware that there are certain things that
                Weltalor will not take responsibility for. Certain
                functions of the app will require the app to have an active
                internet connection. The connection can be Wi-Fi, or provided
                by your mobile network provider, but Weltalor
                cannot take responsibility for the app not working at full
                functionality if you don’t have access to Wi-Fi, and you don’t
                have any of your data allowance left.
            </strong>
            <strong>
                If you’re using the app outside of an area with Wi-Fi, you
                should remember that your terms of the agreement with your
                mobile network provider will still apply. As a result, you may
                be charged by your mobile provider for the cost of data for
                the duration of the connection while accessing the app, or
                other third party charges. In using the app, you’re accepting
                responsibility for any such charges, including roaming data
                charges if you use the app outside of your home territory
                (i.e. region or country) without turning off data roaming. If
                you are not the bill payer for the device on which you’re
                using the app, please be aware that we assume that you have
                received permission from the bill payer for using the app.
            </strong>
            <strong>
                Along the same lines, Weltalor cannot always take
                responsibility for the way you use the app i.e. You need to
                make sure that your device stays charged – if it runs out of
                battery and you can’t turn it on to avail the Service,
                Weltalor cannot accept responsibility.
            </strong>
            <strong>
                With respect to Weltalor’s responsibility for your
                use of the app, when you’re using the app, it’s important to
                bear in mind that although we endeavour to ensure that it is
                updated and correct at all times, we do rely on third parties
                to provide information to us so that we can make it available
                to you. Weltalor accepts no liability for any
                loss, direct or indirect, you experience as a result of
                relying wholly on this functionality of the app.
            </strong>
            <strong>
                At some point, we may wish to update the app. The app is
                currently available on Android – the requirements for
                system(and for any additional systems we
                decide to extend the availability of the app to) may change,
                and you’ll need to download the updates if you want to keep
                using the app. Weltalor does not promise that it
                will always update the app so that it is relevant to you
                and/or works with the Android version that you have
                installed on your device. However, you promise to always
                accept updates to the application when offered to you, We may
                also wish to stop providing the app, and may terminate use of
                it at any time without giving notice of termination to you.
                Unless we tell you otherwise, upon any termination, (a) the
                rights and licenses granted to you in these terms will end;
                (b) you must stop using the app, and (if needed) delete it
                from your device.
            </strong>
        </center>
        <center class=""Bordered-Box"" style=""margin-bottom:12px"">
            <h2>Changes to This Terms and Conditions</h2>
            <div class=""Bordered-Box-Section"" style="" margin-top: 10px;""></div>
            <strong>
                We may update our Terms and Conditions
                from time to time. Thus, you are advised to review this page
                periodically for any changes. We will
                notify you of any changes by posting the new Terms and
                Conditions on this page.
            </strong>
            <strong>
                These terms and conditions are effective as of 2030-08-09
            </strong>
        </center>
        <center class=""Bordered-Box"" style=""margin-bottom:12px"">
            <h2>Contact Us</h2>
            <div class=""Bordered-Box-Section"" style="" margin-top: 10px;""></div>
            <strong>
                If you have any questions or suggestions about our
                Terms and Conditions, do not hesitate to contact us
                at Weltalor.
            </strong>
        </center>
    </div>
</body>
</html>";

        /// <summary>
        /// Skips all generated rendering and emits the constant. Every render produces the same
        /// single frame, so re-renders change nothing in the DOM.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // One markup frame at sequence 0 carries the whole document. Blazor does not track its
            // inner elements, so nothing inside can be bound or updated separately. Adding
            // interactive content would mean building those elements with builder calls instead of
            // placing them in this string.
            builder.AddMarkupContent(0, Markup);
        }
    }
}

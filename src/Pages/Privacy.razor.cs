/*
 * Serves a fixed privacy-policy page: a routable Blazor component whose whole output is one
 * hard-coded HTML string. The route attribute lets the router reach it, and the single render
 * override writes that string into the render tree as one raw markup frame. The component has no
 * parameters, no state and no event handlers, so every render looks the same. To change the page,
 * edit the string; the C# code never inspects or transforms the text.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq;

namespace Tormeria.Maps.Pages
{
    /// <summary>
    /// The Blazor router matches the path /privacy to this component, so changing the path changes
    /// the address the page is found at. The path must stay unique among the app's routes. The
    /// class declares no [Parameter] properties, so nothing from the URL or query string reaches
    /// the page.
    /// </summary>
    [Route("/privacy")]
    public class Privacy : ComponentBase
    {
        /// <summary>
        /// Holds the whole page as a verbatim string, so each double quote inside the HTML is
        /// written twice ("") and line breaks are kept as typed. The text is inserted as raw HTML,
        /// not as encoded text, so anything added here must already be valid markup: a literal
        /// ampersand or less-than sign belongs as &amp;amp; or &amp;lt;. Each section follows one
        /// pattern: a center block with an h2 heading, an empty divider div, then strong
        /// paragraphs. A &lt;style&gt; element in the page's DOM applies to the whole document, so
        /// the body font and padding set here reach beyond this fragment.
        /// </summary>
        private const string Markup = @"<html>
<head>
    <meta charset=""utf-8"">
    <meta name=""viewport"" content=""width=device-width"">
    <title>Privacy Policy</title>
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
            <h2>Privacy Policy</h2>
            <div class=""Bordered-Box-Section"" style="" margin-top: 10px;""></div>
            <strong>
                Weltalor built the Sithiyam Ruwa app as
                an Ad Supported app. This SERVICE is provided by
                Weltalor at no cost and is intended for use as
                is.
            </strong>
            <strong>
                This page is used to inform visitors regarding our
                policies with the collection, use, and disclosure of Personal
                Information if anyone decided to use our Service.
            </strong>
            <strong>
                If you choose to use our Service, then you agree to
                the collection and use of information in relation to this
                policy. The Personal Information that we collect is
                used for providing and improving the Service. We will not use or share your information with
                anyone except as described in this Privacy Policy.
            </strong>
            <strong>
                The terms used in this Privacy Policy have the same meanings
                as in our Terms and Conditions, which is accessible at
                Sithiyam Ruwa unless otherwise defined in this Privacy Policy.
            </strong>
        </center>
        <center class=""Bordered-Box"" style=""margin-bottom:12px"">
            <h2>Information Collection and Use</h2>
            <div class=""Bordered-Box-Section"" style="" margin-top: 10px;""></div>
            <strong>
                For a better experience, while using our Service, we
                may require you to provide us with certain personally
                identifiable information, including but not limited to High scores. The information that
                we request will be retained by us and used as described in this privacy policy.
            </strong>
            <div>
                <strong>
                    The app does use third party services that may collect
                    information used to identify you.
                </strong>
                <strong>
                    Link to privacy policy of third party service providers used
                    by the app
                </strong>
                <ul>
                    <li>
                        <a href=""https://www.google.com/policies/privacy/"" target=""_blank"" rel=""noopener noreferrer"">Google Play Services</a>
                    </li>
                    <li>
                        <a href=""https://support.google.com/admob/answer/6128543?hl=en"" target=""_blank"" rel=""noopener noreferrer"">AdMob</a>
                    </li>
                    <li>
                        <a href=""https://firebase.google.com/policies/analytics"" target=""_blank"" rel=""noopener noreferrer"">Google Analytics for Firebase</a>
                    </li>
                </ul>
            </div>
        </center>
        <center class=""Bordered-Box"" style=""margin-bottom:12px"">
            <h2>Log Data</h2>
            <div class=""Bordered-Box-Section"" style="" margin-top: 10px;""></div>
            <strong>
                We want to inform you that whenever you
                use our Service, in a case of an error in the app
                we collect data and information (through third party
                products) on your phone called Log Data. This Log Data may
                include information such as your device Internet Protocol
                (“IP”) address, device name, operating system version, the
                configuration of the app when utilizing our Service,
                the time and date of your use of the Service, and other
                statistics.
            </strong>
        </center>
        <center class=""Bordered-Box"" style=""margin-bottom:12px"">
            <h2>Cookies</h2>
            <div class=""Bordered-Box-Section"" style="" margin-top: 10px;""></div>
            <strong>
                Cookies are files with a small amount of data that are
                commonly used as anonymous unique identifiers. These are sent
                to your browser from the websites that you visit and are
                stored on your device's internal memory.
            </strong>
            <strong>
                This Service does not use these “cookies” explicitly. However,
                the app may use third party code and libraries that use
                “cookies” to collect information and improve their services.
                You have the option to either accept or refuse these cookies
                and know when a cookie is being sent to your device. If you
                choose to refuse our cookies, you may not be able to use some
                portions of this Service.
            </strong>
        </center>
        <center class=""Bordered-Box"" style=""margin-bottom:12px"">
            <h2>Service Providers</h2>
            <div class=""Bordered-Box-Section"" style="" margin-top: 10px;""></div>
            <strong>
                We may employ third-party companies and
                individuals due to the following reasons:
            </strong>
            <ul>
                <li>To facilitate our Service;</li>
                <li>To provide the Service on our behalf;</li>
                <li>To perform Service-related services; or</li>
                <li>To assist us in analyzing how our Service is used.</li>
            </ul>
            <strong>
                We want to inform users of this Service
                that these third parties have access to your Personal
                Information. The reason is to perform the tasks assigned to
                them on our behalf. However, they are obligated not to
                disclose or use the information for any other purpose.
            </strong>
        </center>
        <center class=""Bordered-Box"" style=""margin-bottom:12px"">
            <h2>Security</h2>
            <div class=""Bordered-Box-Section"" style="" margin-top: 10px;""></div>
            <strong>
                We value your trust in providing us your
                Personal Information, thus we are striving to use commercially
                acceptable means of protecting it. But remember that no method
                of transmission over the internet, or method of electronic
                storage is 100% secure and reliable, and we cannot
                guarantee its absolute security.
            </strong>
        </center>
        <center class=""Bordered-Box"" style=""margin-bottom:12px"">
            <h2>Links to Other Sites</h2>
            <div class=""Bordered-Box-Section"" style="" margin-top: 10px;""></div>
            <strong>
                This Service may contain links to other sites. If you click on
                a third-party link, you will be directed to that site. Note
                that these external sites are not operated by us.
                Therefore, we strongly advise you to review the
                Privacy Policy of these websites. We have
                no control over and assume no responsibility for the content,
                privacy policies, or practices of any third-party sites or
                services.
            </strong>
        </center>
        <center class=""Bordered-Box"" style=""margin-bottom:12px"">
            <h2>Children’s Privacy</h2>
            <div class=""Bordered-Box-Section"" style="" margin-top: 10px;""></div>
            <strong>These Services do not collect or recieve any personal information on any age</strong>
        </center>
        <center class=""Bordered-Box"" style=""margin-bottom:12px"">
            <h2>Changes to This Privacy Policy</h2>
            <div class=""Bordered-Box-Section"" style="" margin-top: 10px;""></div>
            <strong>
                We may update our Privacy Policy from
                time to time. Thus, you are advised to review this page
                periodically for any changes. We will
                notify you of any changes by posting the new Privacy Policy on
                this page.
            </strong>
            <strong>This policy is effective as of 2030-08-09</strong>
        </center>
        <center class=""Bordered-Box"" style=""margin-bottom:12px"">
            <h2>Contact Us</h2>
            <div class=""Bordered-Box-Section"" style="" margin-top: 10px;""></div>
            <strong>
                If you have any questions or suggestions about our
                Privacy Policy, do not hesitate to contact us at Weltalor.
            </strong>
        </center>
    </div>
</body>
</html>";

        /// <summary>
        /// Replaces the generated render logic with a single step. Each render emits the identical
        /// single frame, so when the component re-renders, the diff finds nothing to update.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence number 0 is the only one used. AddMarkupContent hands the whole string to
            // the browser as one HTML fragment, so Blazor does not track its inner elements and
            // cannot update parts of it separately. The anchors inside are plain HTML with no
            // component handlers: target=_blank opens them in a new tab, and rel=noopener
            // noreferrer keeps the opened page from reaching this window through window.opener or
            // receiving it as referrer.
            builder.AddMarkupContent(0, Markup);
        }
    }
}

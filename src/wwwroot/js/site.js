// Functions the app calls through IJSRuntime.

// Scrolls the element to its next card every ms milliseconds, back to the first after the last.
function animatethis(selector, ms) {
    setInterval(function () {
        var el = document.querySelector(selector);
        if (!el || !el.firstElementChild) return;
        var atEnd = el.scrollLeft + el.clientWidth >= el.scrollWidth - 1;
        el.scrollLeft = atEnd ? 0 : el.scrollLeft + el.firstElementChild.offsetWidth;
    }, ms);
}

function GoForward() { history.forward(); }
function GoBack() { history.back(); }

function ShowCollapse(sel) { $(sel).collapse('show'); }
function HideCollapse(sel) { $(sel).collapse('hide'); }
function ShowModal(sel) { $(sel).modal('show'); }

// The last click on a registered element, in displayed pixels from its top-left corner. Clicks are
// caught on the document, so an element drawn after its registration still counts.
var lastClickPos = null;
var clickPosIds = {};

function RegisterOnClickPos(id) { clickPosIds[id] = true; }

document.addEventListener('click', function (e) {
    var el = e.target;
    if (!el || !clickPosIds[el.id]) return;
    var r = el.getBoundingClientRect();
    lastClickPos = (e.clientX - r.left) + ',' + (e.clientY - r.top);
}, true);

// "x,y" of the last remembered click, forgotten once read; "N" when there is none.
function GetPosition() {
    var p = lastClickPos;
    lastClickPos = null;
    return p === null ? 'N' : p;
}

function PlayTrack(id) {
    var a = document.getElementById(id);
    if (!a) return;
    a.currentTime = 0;
    var p = a.play();
    if (p) p.catch(function () { });
}

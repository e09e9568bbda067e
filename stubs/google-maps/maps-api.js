// Stand-in for the Google Maps JavaScript API (https://maps.googleapis.com/maps/api/js), which no
// machine here can reach. It defines only what Radzen.Blazor.js calls for RadzenGoogleMap: a Map
// with listeners, zoom, center and options, LatLngBounds, and marker.AdvancedMarkerElement. There
// are no tiles: the map's element shows its markers' content (their SVG) in a row, each with its
// title, and a click on a marker goes to the marker's click listeners as the real script's would.
// A test browser serves this file in place of that URL; it then calls the callback that the URL
// names, as the real script does.
(function () {
    function listen(target) {
        target.listeners = {};
        target.addListener = function (name, handler) {
            (target.listeners[name] = target.listeners[name] || []).push(handler);
            return { remove: function () { target.listeners[name].splice(target.listeners[name].indexOf(handler), 1); } };
        };
        target.fire = function (name, e) {
            (target.listeners[name] || []).forEach(function (handler) { handler(e); });
        };
    }

    function Map(element, options) {
        listen(this);
        this.element = element;
        this.center = options.center;
        this.zoom = options.zoom;
        element.innerHTML = '';
        element.style.display = 'flex';
        element.style.flexWrap = 'wrap';
        element.style.alignContent = 'flex-start';
        element.style.gap = '1rem';
        element.style.padding = '1rem';
        var map = this;
        element.addEventListener('click', function (e) {
            if (e.target === element) {
                map.fire('click', { latLng: { lat: function () { return map.center.lat; }, lng: function () { return map.center.lng; } } });
            }
        });
    }
    Map.prototype.setZoom = function (zoom) { this.zoom = zoom; };
    Map.prototype.setCenter = function (center) { this.center = center; };
    Map.prototype.setOptions = function (options) { this.options = options; };
    Map.prototype.fitBounds = function (bounds) { this.bounds = bounds; };

    function LatLngBounds() {
        this.positions = [];
    }
    LatLngBounds.prototype.extend = function (position) { this.positions.push(position); return this; };

    function AdvancedMarkerElement(options) {
        listen(this);
        this.position = options.position;
        this.title = options.title;
        this.content = options.content || document.createElement('span');
        var marker = this;
        this.element = document.createElement('button');
        this.element.type = 'button';
        this.element.className = 'map-stand-in-marker';
        this.element.title = options.title;
        this.element.style.cssText = 'display: flex; flex-direction: column; align-items: center; border: none; background: none; cursor: pointer';
        this.element.appendChild(this.content);
        this.element.appendChild(document.createTextNode(options.title || ''));
        this.element.addEventListener('click', function (e) { marker.fire('click', e); });
    }
    AdvancedMarkerElement.prototype.setMap = function (map) {
        if (map) {
            map.element.appendChild(this.element);
        } else if (this.element.parentNode) {
            this.element.parentNode.removeChild(this.element);
        }
        this.map = map;
    };

    window.google = { maps: { Map: Map, LatLngBounds: LatLngBounds, marker: { AdvancedMarkerElement: AdvancedMarkerElement } } };

    var callback = document.currentScript && new URL(document.currentScript.src).searchParams.get('callback');
    if (callback && typeof window[callback] === 'function') {
        window[callback]();
    }
})();

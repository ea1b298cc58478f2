// Stand-in for ASP.NET SignalR's JavaScript client and the hub proxies it serves at ~/signalr/hubs: long polls
// ~/signalr/poll and hands each hub message (hub, method, arguments) to the page's handler for it.
//   hubConnection.on('WorkFlowHub', 'updateWorkFlowNotifications', function (data) { ... }).start();
(function () {
    var base = document.currentScript.src.replace(/hubs(\?.*)?$/, '');
    var handlers = {};

    function poll(since) {
        var xhr = new XMLHttpRequest();
        xhr.open('GET', base + 'poll' + (since === null ? '' : '?since=' + since));
        xhr.onload = function () {
            if (xhr.status !== 200)
                return retry(since);
            var answer = JSON.parse(xhr.responseText);
            answer.Messages.forEach(function (m) {
                var handler = handlers[(m.Hub + '.' + m.Method).toLowerCase()];
                try {
                    if (handler) handler.apply(null, m.Args);
                } catch (e) {
                    if (window.console) console.error(e);
                }
            });
            poll(answer.Since);
        };
        xhr.onerror = function () { retry(since); };
        xhr.send();
    }

    function retry(since) {
        setTimeout(function () { poll(since); }, 5000);
    }

    window.hubConnection = {
        on: function (hub, method, handler) {
            handlers[(hub + '.' + method).toLowerCase()] = handler;
            return this;
        },
        start: function () {
            poll(null);
            return this;
        }
    };
})();

// Script bridge of the pages: builds the "#action|..#func|..#key|value" text that
// ActionManager.Process parses and hands it to the app through window.external.notify.
var mob = mob || {};

mob.notify = function (action, func, parameters) {
    var text = '#action|' + encodeURIComponent(action) + '#func|' + encodeURIComponent(func);
    for (var key in parameters || {}) {
        text += '#' + encodeURIComponent(key) + '|' + encodeURIComponent(parameters[key]);
    }
    window.external.notify(text);
};

mob.data = {
    // changes maps "form<Name>~<xpath>" keys to the new values.
    submit: function (changes) {
        mob.notify('data', 'submit', changes);
    }
};

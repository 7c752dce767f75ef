// Shared by the pages: posts an action, runs an export and shows what an action answered.
function runAction(name, data) {
  return fetch('/Default/action/' + name, { method: 'POST', body: new URLSearchParams(data || {}) });
}

// Runs an export action, then downloads its file under the name that the action answered.
function exportFile(name, data) {
  runAction(name, data).then(function (r) {
    if ((r.headers.get('Content-Type') || '').indexOf('application/x-iosinspector-filename') != 0) return report(r);
    r.text().then(function (shown) {
      location.href = '/Default/download?name=' + encodeURIComponent(shown);
    });
  });
}

// Uploads the file of a form to an action.
function upload(form, name) {
  fetch('/Default/action/' + name, { method: 'POST', body: new FormData(form) }).then(report);
  return false;
}

// Shows the content type and error headers of an action's answer, then reloads the page.
function report(r) {
  var text = r.headers.get('Content-Type') || '';
  ['ErrorRow', 'ErrorColumn', 'ErrorSerial'].forEach(function (h) {
    if (r.headers.get(h) != null) text += '\n' + h + ': ' + r.headers.get(h);
  });
  r.text().then(function (body) {
    alert((text + '\n' + body).trim() || 'OK');
    location.reload();
  });
}

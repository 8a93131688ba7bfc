# Tests of the page through nginx: postbacks with its hidden fields, and the rows in MariaDB.
import os, re, subprocess, sys, urllib.parse, urllib.request

COLUMNS = ['BTNNAME', 'KEY_TYPE', 'KEY_FUN', 'KEY_STATE', 'KEY_DATA1', 'KEY_MODE']
ROOT = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))


def sql(query):
    return subprocess.run(['mariadb', '-S', ROOT + '/.run/db.sock', '-N', 'dbo', '-e', query], capture_output=True, text=True).stdout.strip()


class Browser:
    def __init__(self, user):
        self.opener = urllib.request.build_opener(urllib.request.HTTPCookieProcessor())
        self.open('http://127.0.0.1:8080/SignIn.axd?id=' + user)

    def open(self, url, data=None):
        with self.opener.open(url, data and urllib.parse.urlencode(data).encode()) as r:
            self.url, self.page = r.url, r.read().decode()
        return self

    def post(self, target='', **fields):
        hidden = re.findall(r'<input type="hidden" name="(\w+)" id="\w+" value="([^"]*)"', self.page)
        return self.open(self.url, {**dict(hidden), '__EVENTTARGET': target, **fields})

    def click(self, follows, **fields):  # the postback link that the pattern matches from its text on
        m = re.search(r"__doPostBack\(&#39;([^&]+)&#39;,&#39;([^&]*)&#39;\)\">" + follows, self.page)
        return self.post(m[1], __EVENTARGUMENT=m[2], **fields)


def expand(user, ecr):
    return Browser(user).click(rf'\[\+\]</a></td><td>{ecr}<')


def update_key(user, ecr, button, **values):
    b = expand(user, ecr).click(f'Edit</a></td><td>{button}<')
    names = dict(zip(COLUMNS, re.findall(r'name="([^"]+)"', b.page.split('>Update<')[1].split('</tr>')[0])))
    assert 'Update<' not in b.click('Update<', **{names[k]: v for k, v in values.items()}).page
    return sql(f"select {', '.join(COLUMNS[1:])} from POS_poskey where ECR_NO = '{ecr}' and BTNNAME = '{button}'")


def test_store_scope():
    page = Browser('STORE1').page
    assert 'E101' in page and 'E102' in page and 'E201' not in page and '>台北店<' in page
    page = Browser('HQ1').page
    assert 'E101' in page and 'E201' in page and '>台中店<' in page


def test_user_without_right_is_redirected():
    assert Browser('GUEST').open('http://127.0.0.1:8080/MenuSetup/ECR_PosKeySetup.aspx?Sel=Report').url.endswith('/MenuSetup/MainPage.aspx?Sel=ECR_PosKeySetup')


def test_sync_copies_focused_register_keys():
    assert "alert('同步作業成功。')" in expand('HQ1', 'E201').post(btnDO='同步').page
    assert sql("select BTNNAME, KEY_MODE from NEWPOS_POSKEY where ECR_NO = 'E201'") == 'K01\t小計'
    assert "alert('收銀機 E102 沒有按鍵資料，同步失敗。')" in expand('STORE1', 'E102').post(btnDO='同步').page
    assert sql("select count(*) from NEWPOS_POSKEY where ECR_NO = 'E102'") == '0'


def test_header_filter_keeps_one_store():
    b = Browser('HQ1')
    name = re.search(r'<select name="([^"]+)"', b.page)[1]
    assert '>S001-台北店<' in b.page and '>S002-台中店<' in b.page
    page = b.post(name, **{name: "[ECR_FLOOR] = 'S002'"}).page
    assert 'E201' in page and 'E101' not in page


def test_expanding_register_shows_its_keys():
    page = expand('STORE1', 'E101').page
    for text in ('>功能鍵<', '>現金<', 'color:Black;">開<', '>商品鍵<', '>無<', 'color:Red;">關<'):
        assert text in page, text


def test_update_rules():
    assert update_key('STORE1', 'E101', 'K02', KEY_TYPE='U', KEY_STATE='1') == 'U\t-1\t1\tUNDEFINED\t未定義'
    assert update_key('STORE1', 'E101', 'K01', KEY_FUN='-1') == 'U\t-1\t1\tUNDEFINED\t未定義'  # F without function
    assert update_key('HQ1', 'E201', 'K01', KEY_DATA1='1002', KEY_MODE='') == 'S\t3\t1\t1002\t未定義'  # S without caption


if __name__ == '__main__':
    subprocess.run([ROOT + '/run.sh'], check=True)
    tests = [f for name, f in list(globals().items()) if name.startswith('test_')]
    failed = 0
    for test in tests:
        try:
            test()
        except Exception as e:
            failed += 1
            print('FAIL', test.__name__, repr(e))
    subprocess.run([ROOT + '/run.sh', 'stop'])
    print(f'{len(tests) - failed} passed, {failed} failed')
    sys.exit(failed > 0)

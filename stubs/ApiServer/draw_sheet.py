#!/usr/bin/python3
"""Draws tpl_page1.png, the one-page answer sheet of the stub exam server, once.
Frame rectangles are read from seed.json (the one place for them); the bubble layout
inside each frame is relative to it. Needs Debian's python3-pil: /usr/bin/python3 draw_sheet.py"""
import json, os
from PIL import Image, ImageDraw, ImageFont

here = os.path.dirname(os.path.abspath(__file__))
course = json.load(open(os.path.join(here, 'seed.json'), encoding='utf-8'))['ExamCourses'][0]
img = Image.new('L', (1240, 1754), 255)
d = ImageDraw.Draw(img)
F = lambda n: ImageFont.truetype('DejaVuSans.ttf', n)
BIG, MID, SMALL = F(40), F(20), F(14)

def box(x, y, t='', w=30, h=20):
    d.rectangle([x, y, x + w, y + h], outline=0, width=2)
    if t:
        d.text((x + w / 2, y + h / 2), t, fill=0, font=SMALL, anchor='mm')

for x, y in [(40, 40), (1160, 40), (40, 1674), (1160, 1674)]:  # corner marks
    d.rectangle([x, y, x + 40, y + 40], fill=0)
d.text((620, 75), 'MATH  EXAM  ANSWER  SHEET', fill=0, font=BIG, anchor='mm')
d.text((620, 125), course['ExamCourseId'], fill=0, font=MID, anchor='mm')
d.rectangle([600, 180, 1140, 420], outline=0, width=2)
for i, t in enumerate(['Name: ____________________', 'Class: ____________________',
                       'Exam room: ________________', 'Fill bubbles fully with a 2B pencil.']):
    d.text((620, 200 + 55 * i), t, fill=0, font=MID)
labels = {'FRM_SUBJ11': '11. (20 points)', 'FRM_SUBJ_CHOSEN': 'Answer of the chosen question (12-14)'}

for f in course['Frames']:
    x, y, w, h, t = f['X'], f['Y'], f['Width'], f['Height'], f['FrameType']
    d.rectangle([x, y, x + w, y + h], outline=0, width=3)
    print(f['FrameID'], t, x, y, w, h)
    if t == 4:  # test number: 8 write-in boxes over 8 columns of 0-9 bubbles
        d.text((x + 10, y + 8), 'TEST NO.', fill=0, font=MID)
        for c in range(8):
            box(x + 17 + 50 * c, y + 40, w=36, h=30)
            for r in range(10):
                box(x + 20 + 50 * c, y + 85 + 30 * r, str(r))
    elif t == 5:  # objective: 2 groups of 5 rows of A-D, numbers left of rows
        d.text((x, y - 32), 'Objective questions 1-10', fill=0, font=MID)
        for g in range(2):
            x0 = x + 70 + 300 * g
            for r in range(5):
                yy = y + 20 + 40 * r
                d.text((x0 - 12, yy + 10), str(5 * g + r + 1), fill=0, font=MID, anchor='rm')
                for j, ch in enumerate('ABCD'):
                    box(x0 + 50 * j, yy, ch)
    elif t == 6:  # subjective answer box
        d.text((x + 15, y + 12), labels.get(f['FrameID'], ''), fill=0, font=MID)
    elif t == 7:  # choose-do: one bubble per optional question
        d.text((x + 15, y + h / 2), 'Choose one:', fill=0, font=MID, anchor='lm')
        for k in range(3):
            box(x + 180 + 70 * k, y + (h - 20) // 2, str(12 + k))
img.convert('RGB').save(os.path.join(here, 'tpl_page1.png'), optimize=True)
